/*
 * Wraps one DocumentDB collection for a browsing UI. It exposes a Documents folder, three more
 * folders with no content, editable text for a new document and for a query, and a list of query
 * results. GetLazyCollection builds one view model per collection of a database when its loader
 * runs. Creating a document sends the parsed JSON to the service and appends the returned document
 * to the Documents folder. IRefreshable refresh and load calls reach only the Documents folder,
 * not the query results, which ExecuteQueryAsync produces.
 */
using Microsoft.Azure.Documents;
using Microsoft.Azure.Documents.Client;
using Microsoft.Azure.Documents.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Model.DocumentDB
{
    public class CollectionViewModel : DocumentClientViewModelBase<DatabaseViewModel>, IRefreshable
    {
        private readonly DocumentCollection _collection;

        internal CollectionViewModel(DocumentClient client, DocumentCollection collection, DatabaseViewModel parent)
            : base(client, parent)
        {
            if (collection == null)
            {
                throw new ArgumentNullException("collection");
            }

            _collection = collection;

            DocumentContent = Resources.TextResource.DocumentSample;

            // The default query is the sample text followed by the collection id and " AS c", so
            // for a collection "orders" it ends with "orders AS c".
            QueryContent = Resources.TextResource.QuerySample + Name + " AS c";

            DocumentFolder = new FolderViewModel<DocumentViewModel, CollectionViewModel>(this, "Documents", documentsAreEditable: true, folderContent: DocumentViewModel.GetLazyCollection(Client, _collection.DocumentsLink, this));

            // Only the Documents folder is editable and has a loader; the other three are given
            // empty int collections.
            Artefacts = new List<FolderViewModel>
            {
                DocumentFolder,
                new FolderViewModel<int, CollectionViewModel>(this, "Sproc", documentsAreEditable: false, folderContent: LoadableCollection<int>.CreateEmpty()),
                new FolderViewModel<int, CollectionViewModel>(this, "Trigger", documentsAreEditable: false, folderContent: LoadableCollection<int>.CreateEmpty()),
                new FolderViewModel<int, CollectionViewModel>(this, "UDF", documentsAreEditable: false, folderContent: LoadableCollection<int>.CreateEmpty())
            };

            // The query is not run here; the results collection is handed ExecuteQueryAsync as its
            // loader and uses whatever QueryContent holds at the time it invokes it.
            QueryResults = new LoadableCollection<QueryResultViewModel>(ExecuteQueryAsync);
        }

        internal static LoadableCollection<CollectionViewModel> GetLazyCollection(DocumentClient client, string collectionsLink, DatabaseViewModel parent)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            // A null, empty or whitespace-only link is rejected with the same exception type as a
            // null one.
            if (String.IsNullOrWhiteSpace(collectionsLink))
            {
                throw new ArgumentNullException("collectionsLink");
            }

            return new LoadableCollection<CollectionViewModel>(
                async () =>
                {
                    // Each collection gets a view model; the view models are returned ordered by
                    // collection id.
                    var collections = await client.ReadDocumentCollectionFeedAsync(collectionsLink);
                    return collections.Select(collection => new CollectionViewModel(client, collection, parent)).OrderBy(viewModel => viewModel.Name);
                });
        }

        public FolderViewModel<DocumentViewModel, CollectionViewModel> DocumentFolder { get; private set; }

        public List<FolderViewModel> Artefacts { get; private set; }

        public string Name { get { return _collection.Id; } }

        public string SelfLink { get { return _collection.SelfLink; } }

        public string DocumentContent { get; set; }

        public string QueryContent { get; set; }

        public LoadableCollection<QueryResultViewModel> QueryResults { get; private set; }

        public async Task CreateDocumentAsync(string content)
        {
            // Invalid JSON throws here, before anything is sent, so no document is created.
            var document = JObject.Parse(content);
            var created = await Client.CreateDocumentAsync(_collection.DocumentsLink, document);

            var viewModel = new DocumentViewModel(Client, created, this);

            // The folder is updated locally with the copy the server returned, rather than being
            // reloaded.
            DocumentFolder.FolderContent.Add(viewModel);
        }

        Task IRefreshable.RefreshAsync()
        {
            return DocumentFolder.FolderContent.RefreshAsync();
        }

        Task IRefreshable.EnsureLoadedAsync()
        {
            return DocumentFolder.FolderContent.EnsureLoadedAsync();
        }

        private async Task<IEnumerable<QueryResultViewModel>> ExecuteQueryAsync()
        {
            var query = Client.CreateDocumentQuery(_collection.DocumentsLink, QueryContent) as IDocumentQuery<object>;

            var list = new List<QueryResultViewModel>();
            // Reads page after page until the service reports no more results, collecting every
            // page into one list.
            while (query.HasMoreResults)
            {
                var results = await query.ExecuteNextAsync();

                foreach (object result in results)
                {
                    // Numbers start at 1 and continue across pages, so the first item of a second
                    // page that follows ten results gets 11.
                    list.Add(new QueryResultViewModel(list.Count + 1, result.ToString()));
                }
            }

            return list;
        }

        internal string Serialize(JsonSerializable serializable)
        {
            using (var stream = new MemoryStream())
            {
                serializable.SaveTo(stream, SerializationFormattingPolicy.Indented);
                // The stream is rewound after writing; otherwise the reader would start at the end
                // and return an empty string.
                stream.Position = 0;

                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
