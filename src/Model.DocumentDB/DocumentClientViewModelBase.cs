/*
 * Holds a DocumentClient and a non-null parent of type PARENT for derived view models and raises
 * PropertyChanged for them; the string constructor first builds a client from an account id and
 * key, then passes it to the main constructor, which rejects null arguments.
 */
using Microsoft.Azure.Documents.Client;
using System;
using System.ComponentModel;

namespace Model.DocumentDB
{
	public abstract class DocumentClientViewModelBase<PARENT> : INotifyPropertyChanged
		where PARENT : class
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected DocumentClientViewModelBase(DocumentClient client, PARENT parent)
		{
			if (client == null)
			{
				throw new ArgumentNullException("client");
			}

			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}

			Client = client;
			Parent = parent;
		}

		/// <summary>
		/// CreateClient runs before the chained constructor, so a blank id or key throws before
		/// parent is checked.
		/// </summary>
		protected DocumentClientViewModelBase(string id, string authKey, PARENT parent)
			: this(CreateClient(id, authKey), parent)
		{
		}

		protected DocumentClient Client
		{
			get;
			private set;
		}

		protected PARENT Parent
		{
			get;
			private set;
		}

		protected void OnPropertyChanged(string propertyName)
		{
			// A blank name throws here instead of raising a change for every property.
			if (string.IsNullOrWhiteSpace(propertyName))
			{
				throw new ArgumentNullException("propertyName");
			}

			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		static DocumentClient CreateClient(string id, string authKey)
		{
			if (string.IsNullOrWhiteSpace(id))
			{
				throw new ArgumentNullException("id");
			}

			if (string.IsNullOrWhiteSpace(authKey))
			{
				throw new ArgumentNullException("authKey");
			}

			// DOCUMENTDB_ENDPOINT, when set, is the service endpoint for every account.
			Uri endpoint = new Uri(Environment.GetEnvironmentVariable("DOCUMENTDB_ENDPOINT") ?? "https://" + id + ".documents.azure.com:443/");
			return new DocumentClient(endpoint, authKey);
		}
	}
}
