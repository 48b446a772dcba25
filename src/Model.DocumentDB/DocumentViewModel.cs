/*
 * Turns one DocumentDB document into a leaf node that holds its id and its serialized JSON text.
 * The parent collection does the serializing, so every document in a collection uses the same
 * format. The static factory builds the lazy document list for a collection: each load reads the
 * documents link's feed and wraps every item it returns.
 */
using Microsoft.Azure.Documents;
using Microsoft.Azure.Documents.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Model.DocumentDB
{
    /// <summary>
    /// One document node in the browser tree, with the JSON that the document viewer shows.
    /// </summary>
    public class DocumentViewModel : DocumentClientViewModelBase<CollectionViewModel>
    {
        public DocumentViewModel(DocumentClient client, Document document, CollectionViewModel parent)
            : base(client, parent)
        {
            // This check comes before Id and Content are read, so a null document is reported with
            // its parameter name instead of failing inside Serialize.
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }

            Id = document.Id;
            Content = parent.Serialize(document);
        }

        internal static LoadableCollection<DocumentViewModel> GetLazyCollection(DocumentClient client, string documentsLink, CollectionViewModel parent)
        {
            return new LoadableCollection<DocumentViewModel>(
                async () =>
                {
                    // The feed returns dynamic items, and Cast turns each one into a Document for
                    // the constructor.
                    IEnumerable<Document> documents = (await client.ReadDocumentFeedAsync(documentsLink)).Cast<Document>();
                    // ToArray builds the view models once, in feed order. Unlike databases,
                    // documents are not sorted here.
                    return documents.Select(document => new DocumentViewModel(client, document, parent)).ToArray();
                });
        }

        public string Id { get; private set; }

        public string Content { get; private set; }
    }
}
