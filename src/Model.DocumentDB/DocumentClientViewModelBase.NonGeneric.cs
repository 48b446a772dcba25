/*
 * Supplies derived classes with a DocumentClient, either passed in or built from an account id and
 * key; the string constructor builds the client first, then chains to the null-checking
 * constructor.
 */
using System;
using Microsoft.Azure.Documents.Client;

namespace Model.DocumentDB
{

    public abstract class DocumentClientViewModelBase
    {
        protected DocumentClientViewModelBase(DocumentClient client)
        {
            if (client == null)
            {
                throw new ArgumentNullException("client");
            }

            Client = client;
        }

        /// <summary>
        /// Whitespace-only or null arguments throw ArgumentNullException from CreateClient before
        /// any client exists.
        /// </summary>
        protected DocumentClientViewModelBase(string id, string authKey)
            : this(CreateClient(id, authKey))
        {
        }

        /// <summary>
        /// Set only in a constructor, so it is never null afterwards.
        /// </summary>
        protected DocumentClient Client { get; private set; }

        private static DocumentClient CreateClient(string id, string authKey)
        {
            if (String.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException("id");
            }

            if (String.IsNullOrWhiteSpace(authKey))
            {
                throw new ArgumentNullException("authKey");
            }

            var serviceEndpoint = new Uri("https://" + id + ".documents.azure.com:443/");
            return new DocumentClient(serviceEndpoint, authKey);
        }
    }
}
