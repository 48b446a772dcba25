/*
 * Keeps one DocumentDB account as a tree node whose only child is a folder of its databases. The
 * folder's loader reads the account's database feed and sorts the nodes by Name. Creating or
 * deleting a database calls the service first and then updates the folder's content, so the tree
 * changes only after the service call succeeds. Refresh and load requests that come through
 * IRefreshable go to that same folder content.
 */
using Microsoft.Azure.Documents;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Model.DocumentDB
{
    /// <summary>
    /// One account node in the browser tree, holding the account's database folder.
    /// </summary>
    public class AccountViewModel : DocumentClientViewModelBase<StudioViewModel>, IRefreshable
    {
        public AccountViewModel(string id, string authKey, StudioViewModel parent)
            : base(id, authKey, parent)
        {
            Id = id;
            AuthKey = authKey;

            // The lambda is the folder's loader, and the folder runs it when the IRefreshable
            // methods below are called. Each run reads the feed again and builds new
            // DatabaseViewModel objects, so nodes from an earlier load are replaced rather than
            // reused.
            DatabaseFolder = new FolderViewModel<DatabaseViewModel, AccountViewModel>(this, "Databases", documentsAreEditable: false, folderContent: new LoadableCollection<DatabaseViewModel>(
                async () =>
                {
                    var databases = await Client.ReadDatabaseFeedAsync();
                    // OrderBy uses the default string comparer on the database Id, so the
                    // databases "zeta" and "alpha" are listed as alpha, zeta.
                    return databases.Select(database => new DatabaseViewModel(Client, database, this)).OrderBy(viewModel => viewModel.Name);
                }));

            Artefacts = new List<FolderViewModel> { DatabaseFolder };
        }

        public string Id { get; private set; }

        public string AuthKey { get; private set; }

        public FolderViewModel<DatabaseViewModel, AccountViewModel> DatabaseFolder { get; private set; }

        public List<FolderViewModel> Artefacts { get; private set; }

        /// <summary>
        /// Throws when the service refuses the account or can't be reached.
        /// </summary>
        public Task IsValidAsync()
        {
            // The task is returned without being awaited and its account result is dropped. A
            // refused key or an unreachable service only shows up when the caller awaits it.
            return Client.GetDatabaseAccountAsync();
        }

        public async Task<DatabaseViewModel> CreateDbAsync(string id)
        {
            // The SDK's response converts implicitly to the Database that the constructor takes.
            var created = await Client.CreateDatabaseAsync(new Database { Id = id });

            var viewModel = new DatabaseViewModel(Client, created, this);
            // Adding the node directly avoids reloading the feed, but the loader's sort by Name
            // does not run for it.
            DatabaseFolder.FolderContent.Add(viewModel);
            return viewModel;
        }

        public async Task DeleteDatabaseAsync(DatabaseViewModel database)
        {
            // If the service delete throws, the next line never runs, so the node stays in the
            // tree.
            await Client.DeleteDatabaseAsync(database.SelfLink);
            DatabaseFolder.FolderContent.Remove(database);
        }

        /// <summary>
        /// These are explicit interface members, so callers can only reach them through an
        /// IRefreshable reference.
        /// </summary>
        Task IRefreshable.RefreshAsync()
        {
            return DatabaseFolder.FolderContent.RefreshAsync();
        }

        Task IRefreshable.EnsureLoadedAsync()
        {
            return DatabaseFolder.FolderContent.EnsureLoadedAsync();
        }
    }
}
