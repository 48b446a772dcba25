/*
 * Keeps one database as a tree node whose only child is a folder of its collections. The folder
 * gets its loader from CollectionViewModel, which reads under this database's collections link.
 * Creating or deleting a collection calls the service with this database's or that collection's
 * self link, and only then changes the folder's content. IRefreshable calls go to that folder.
 */
using Microsoft.Azure.Documents;
using Microsoft.Azure.Documents.Client;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Model.DocumentDB
{
    /// <summary>
    /// One database node in the browser tree, holding the database's collection folder.
    /// </summary>
    public class DatabaseViewModel : DocumentClientViewModelBase<AccountViewModel>, IRefreshable
    {
        /// <summary>
        /// The SDK resource this node was built from. Name and SelfLink read from it, so they keep
        /// the values from the last load.
        /// </summary>
        private readonly Database _database;

        internal DatabaseViewModel(DocumentClient client, Database database, AccountViewModel parent)
            : base(client, parent)
        {
            _database = database;

            // The folder's content is only filled when it is loaded or refreshed. Until then it
            // holds no collections.
            CollectionFolder = new FolderViewModel<CollectionViewModel, DatabaseViewModel>(this, "Collections", documentsAreEditable: false, folderContent: CollectionViewModel.GetLazyCollection(Client, _database.CollectionsLink, this));

            Artefacts = new List<FolderViewModel> { CollectionFolder };
        }

        public FolderViewModel<CollectionViewModel, DatabaseViewModel> CollectionFolder { get; private set; }

        public List<FolderViewModel> Artefacts { get; private set; }

        /// <summary>
        /// This is the value AccountViewModel sorts databases by.
        /// </summary>
        public string Name { get { return _database.Id; } }

        public string SelfLink { get { return _database.SelfLink; } }

        public async Task<CollectionViewModel> CreateCollectionAsync(string id)
        {
            // The collection is created under this database's self link, and the node for it is
            // built from the service's reply.
            var created = await Client.CreateDocumentCollectionAsync(_database.SelfLink, new DocumentCollection { Id = id });

            var viewModel = new CollectionViewModel(Client, created, this);
            // The new node is added to the folder without a reload, so it is not placed in sorted
            // order until the next refresh.
            CollectionFolder.FolderContent.Add(viewModel);
            return viewModel;
        }

        public async Task DeleteCollectionAsync(CollectionViewModel collection)
        {
            // The node is removed only after the service delete returns. A failed delete leaves it
            // in the tree.
            await Client.DeleteDocumentCollectionAsync(collection.SelfLink);
            CollectionFolder.FolderContent.Remove(collection);
        }

        Task IRefreshable.RefreshAsync()
        {
            return CollectionFolder.FolderContent.RefreshAsync();
        }

        Task IRefreshable.EnsureLoadedAsync()
        {
            return CollectionFolder.FolderContent.EnsureLoadedAsync();
        }
    }
}
