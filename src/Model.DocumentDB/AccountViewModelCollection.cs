/*
 * Keeps the studio's account list in memory and stores it as XML in Studio.xml. The constructor
 * gives the base collection a loader that reads the file, so accounts appear only after a refresh
 * from LoadableCollection. SaveAsync writes the current items back to the file and does nothing
 * until a load has finished. AddAccount also depends on that load state. SelectedValue holds the
 * current tree selection and exposes one flag per node kind for bindings.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

#endregion

namespace Model.DocumentDB
{
    public class AccountViewModelCollection : LoadableCollection<AccountViewModel>
    {
        /// <summary>
        /// SaveAsync and the loader share this XML namespace; if the two differed, loading would
        /// not find the saved elements.
        /// </summary>
        const string NS = "uri://studio.documentDB/studio/1.0";
        /// <summary>
        /// This is a relative path, so it resolves against the process's current directory.
        /// </summary>
        const string FILE_PATH = "Studio.xml";
        object _selectedValue;

        public AccountViewModelCollection(StudioViewModel parent) : base(FileLoader(parent))
        {}

        public void AddAccount(AccountViewModel accountViewModel)
        {
            if (accountViewModel == null)
            {
                throw new ArgumentNullException("accountViewModel");
            }
            // After a failed load, ClearError leaves an empty loaded list, so the new account is
            // kept and the failed content is dropped. With no error and no finished load, adding
            // is refused.
            if (HasError)
            {
                ClearError();
            }
            else if (!IsLoaded)
            {
                throw new InvalidOperationException("Accounts aren't loaded");
            }
            Add(accountViewModel);
        }

        public object SelectedValue
        {
            get { return _selectedValue; }
            set
            {
                // Every Is* flag below is computed from this value, so all of them are announced
                // as changed along with it.
                _selectedValue = value;
                OnPropertyChanged(new PropertyChangedEventArgs("SelectedValue"));
                OnPropertyChanged(new PropertyChangedEventArgs("IsRefreshableSelected"));
                OnPropertyChanged(new PropertyChangedEventArgs("IsAccountSelected"));
                OnPropertyChanged(new PropertyChangedEventArgs("IsDatabaseFolderSelected"));
                OnPropertyChanged(new PropertyChangedEventArgs("IsDatabaseSelected"));
                OnPropertyChanged(new PropertyChangedEventArgs("IsCollectionFolderSelected"));
                OnPropertyChanged(new PropertyChangedEventArgs("IsCollectionSelected"));
                OnPropertyChanged(new PropertyChangedEventArgs("IsDocumentFolderSelected"));
                OnPropertyChanged(new PropertyChangedEventArgs("IsDocumentSelected"));
            }
        }

        public bool IsRefreshableSelected => SelectedValue is IRefreshable;
        /// <summary>
        /// These flags compare exact types, so a subclass of AccountViewModel gives false here. The
        /// refreshable flag above uses an is check and matches any IRefreshable implementer.
        /// </summary>
        public bool IsAccountSelected => SelectedValue != null && SelectedValue.GetType() == typeof(AccountViewModel);
        public bool IsDatabaseFolderSelected => SelectedValue != null && SelectedValue.GetType() == typeof(FolderViewModel<DatabaseViewModel, AccountViewModel>);
        public bool IsDatabaseSelected => SelectedValue != null && SelectedValue.GetType() == typeof(DatabaseViewModel);
        public bool IsCollectionFolderSelected => SelectedValue != null && SelectedValue.GetType() == typeof(FolderViewModel<CollectionViewModel, DatabaseViewModel>);
        public bool IsCollectionSelected => SelectedValue != null && SelectedValue.GetType() == typeof(CollectionViewModel);
        public bool IsDocumentFolderSelected => SelectedValue != null && SelectedValue.GetType() == typeof(FolderViewModel<DocumentViewModel, CollectionViewModel>);
        public bool IsDocumentSelected => SelectedValue != null && SelectedValue.GetType() == typeof(DocumentViewModel);
        
        public async Task SaveAsync()
        {
            // Before a load completes, the items do not reflect the file, so writing now could
            // overwrite it with an incomplete list.
            if (!IsLoaded)
            {
                return;
            }
            XNamespace ns = XNamespace.Get(NS);
            IEnumerable<XElement> accountsList =
                from a in this
                let id = new XAttribute("id", a.Id)
                let authKey = new XAttribute("authKey", a.AuthKey)
                select new XElement(ns + "account", id, authKey);
            var doc = new XDocument(
                new XElement(ns + "studio",
                    new XElement(ns + "accounts", accountsList)));
            string content = doc.ToString();
            // A StreamWriter opened on a path overwrites any existing file, so afterwards the file
            // holds exactly the current list.
            using (var writer = new StreamWriter(FILE_PATH))
            {
                await writer.WriteAsync(content);
            }
        }

        static Func<Task<IEnumerable<AccountViewModel>>> FileLoader(StudioViewModel parent)
        {
            return async delegate
            {
                // A missing file is not an error: the load completes with no accounts.
                if (File.Exists(FILE_PATH))
                {
                    string content;
                    using (var reader = new StreamReader(FILE_PATH))
                    {
                        content = await reader.ReadToEndAsync();
                    }
                    XDocument doc = XDocument.Parse(content);
                    XNamespace ns = XNamespace.Get(NS);
                    // A missing studio or accounts element, or a missing id or authKey attribute,
                    // throws inside this delegate. That faults the load task and puts the
                    // collection in HasError.
                    IEnumerable<XElement> accountsList =
                        doc.Element(ns + "studio").Element(ns + "accounts").Elements(ns + "account");
                    // ToArray runs the query once, so each AccountViewModel is built only once and
                    // the models are sorted by Id. For example, ids b then a in the file load as
                    // a, b.
                    return (from e in accountsList
                        let id = e.Attribute("id").Value
                        let authKey = e.Attribute("authKey").Value
                        let model = new AccountViewModel(id, authKey, parent)
                        orderby model.Id
                        select model).ToArray();
                }
                else
                {
                    return new AccountViewModel[0];
                }
            };
        }
    }
}
