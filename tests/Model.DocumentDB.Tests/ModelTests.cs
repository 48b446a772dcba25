/*
 * Checks the model against a live service: saved accounts, creating, listing and deleting
 * databases and collections, documents, queries, and the selection flags. Each test moves to a new
 * temporary directory so that Studio.xml starts out absent. The helpers build on each other:
 * NewStudioAsync, then NewAccountAsync, then NewCollectionAsync. Changes made through one
 * AccountViewModel are checked through a second one with the same id, so the results must come
 * from the service and not from local state.
 */
using Model.DocumentDB;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

// Studio.xml is read and written in the current directory, which the tests change.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Model.DocumentDB.Tests
{
    /// <summary>
    /// Runs against the DocumentDB stand-in that DOCUMENTDB_ENDPOINT points at; names are unique
    /// per test, since the stand-in keeps its state while it runs.
    /// </summary>
    public class ModelTests
    {
        /// <summary>
        /// Every account the tests create uses this key. The tests only compare it as text.
        /// </summary>
        const string Key = "dGVzdC1rZXk=";

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so NewName("db") gives "db" followed
        /// by 32 hex digits.
        /// </summary>
        static string NewName(string prefix) => prefix + Guid.NewGuid().ToString("N");

        /// <summary>
        /// A studio whose saved accounts (none) are loaded in a fresh directory, with one account.
        /// </summary>
        static async Task<StudioViewModel> NewStudioAsync()
        {
            // A new empty directory means no Studio.xml exists, and the load below finds no
            // accounts.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            var studio = new StudioViewModel();
            // The accounts are loaded before one is added. With no file present the list stays
            // empty, so the added account becomes Accounts[0].
            await studio.Accounts.RefreshAsync();
            studio.Accounts.AddAccount(new AccountViewModel(NewName("account"), Key, studio));
            return studio;
        }

        static async Task<AccountViewModel> NewAccountAsync() => (await NewStudioAsync()).Accounts[0];

        static async Task<CollectionViewModel> NewCollectionAsync()
        {
            var account = await NewAccountAsync();
            var database = await account.CreateDbAsync(NewName("db"));
            return await database.CreateCollectionAsync(NewName("c"));
        }

        [Fact]
        public async Task AccountsAreSavedAndLoadedSortedById()
        {
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            var studio = new StudioViewModel();
            await studio.Accounts.RefreshAsync();
            studio.Accounts.AddAccount(new AccountViewModel("zeta", Key, studio));
            // The accounts are added as zeta and then alpha, so the load below must reorder them
            // to match the expected order.
            studio.Accounts.AddAccount(new AccountViewModel("alpha", "a2V5LTI=", studio));
            await studio.Accounts.SaveAsync();

            // A second studio reads back only what SaveAsync wrote to Studio.xml.
            var loaded = new StudioViewModel();
            await loaded.Accounts.RefreshAsync();

            Assert.Equal(new[] { "alpha", "zeta" }, loaded.Accounts.Select(a => a.Id));
            // Each key must stay with its own account after sorting, which puts alpha's key first.
            Assert.Equal(new[] { "a2V5LTI=", Key }, loaded.Accounts.Select(a => a.AuthKey));
        }

        [Fact]
        public async Task MalformedStudioFileFaultsTheLoadAndAddAccountStartsAfresh()
        {
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            // The file has the studio namespace but a root element the loader does not expect.
            File.WriteAllText("Studio.xml", "<other xmlns='uri://studio.documentDB/studio/1.0' />");
            var studio = new StudioViewModel();

            // The load throws NullReferenceException and leaves HasError set.
            await Assert.ThrowsAsync<NullReferenceException>(() => studio.Accounts.RefreshAsync());
            Assert.True(studio.Accounts.HasError);

            // Accounts can still be added after the failed load. Saving replaces the unreadable
            // file with one that holds only "fresh".
            studio.Accounts.AddAccount(new AccountViewModel("fresh", Key, studio));
            await studio.Accounts.SaveAsync();

            var loaded = new StudioViewModel();
            await loaded.Accounts.RefreshAsync();
            Assert.Equal("fresh", Assert.Single(loaded.Accounts).Id);
        }

        [Fact]
        public async Task AccountCheckPassesOnTheServiceAndBlankCredentialsAreRefused()
        {
            var account = await NewAccountAsync();
            // The account passes if the awaited check finishes without throwing.
            await account.IsValidAsync();

            var studio = new StudioViewModel();
            // An id that is only whitespace and an empty key are both rejected. The ParamName of
            // each exception names the argument that was refused.
            Assert.Equal("id", Assert.Throws<ArgumentNullException>(() => new AccountViewModel(" ", Key, studio)).ParamName);
            Assert.Equal("authKey", Assert.Throws<ArgumentNullException>(() => new AccountViewModel("id", "", studio)).ParamName);
        }

        [Fact]
        public async Task DatabasesAreCreatedListedAndDeleted()
        {
            var account = await NewAccountAsync();
            var name = NewName("db");

            var database = await account.CreateDbAsync(name);
            Assert.Contains(database, account.DatabaseFolder.FolderContent);

            // This new account object shares the service account but none of the first one's local
            // nodes.
            var listed = new AccountViewModel(account.Id, Key, new StudioViewModel());
            await listed.DatabaseFolder.EnsureLoadedAsync();
            Assert.Contains(name, listed.DatabaseFolder.FolderContent.Select(d => d.Name));

            await account.DeleteDatabaseAsync(database);
            // The deleting account drops the node right away, while the other one still lists it
            // until it refreshes.
            Assert.DoesNotContain(database, account.DatabaseFolder.FolderContent);
            await ((IRefreshable)listed).RefreshAsync();
            Assert.DoesNotContain(name, listed.DatabaseFolder.FolderContent.Select(d => d.Name));
        }

        [Fact]
        public async Task CollectionsAreCreatedListedSortedAndDeleted()
        {
            var account = await NewAccountAsync();
            var database = await account.CreateDbAsync(NewName("db"));

            // The collections are created "b…" first and "a…" second, so a correct order after the
            // refresh proves the loader sorts them.
            var second = await database.CreateCollectionAsync("b" + NewName("c"));
            var first = await database.CreateCollectionAsync("a" + NewName("c"));

            await ((IRefreshable)database).RefreshAsync();
            Assert.Equal(new[] { first.Name, second.Name }, database.CollectionFolder.FolderContent.Select(c => c.Name));

            // Index 0 is the "a…" collection after the refresh, so only the "b…" collection should
            // remain.
            await database.DeleteCollectionAsync(database.CollectionFolder.FolderContent[0]);
            await ((IRefreshable)database).RefreshAsync();
            Assert.Equal(second.Name, Assert.Single(database.CollectionFolder.FolderContent).Name);
        }

        [Fact]
        public async Task DocumentsAreCreatedAndListed()
        {
            var collection = await NewCollectionAsync();
            // The folder is loaded first so that the creates below add to a loaded list, and the
            // count of 2 can be checked before any refresh.
            await collection.DocumentFolder.EnsureLoadedAsync();

            // ThrowsAnyAsync also accepts types derived from JsonException. The bad text must not
            // add a node.
            await Assert.ThrowsAnyAsync<JsonException>(() => collection.CreateDocumentAsync("{ not json"));
            Assert.Empty(collection.DocumentFolder.FolderContent);

            // DocumentContent starts out as a sample document, and the last assertion finds it by
            // its "name": "sample" field.
            await collection.CreateDocumentAsync(collection.DocumentContent);
            await collection.CreateDocumentAsync("{ \"id\": \"second\" }");
            Assert.Equal(2, collection.DocumentFolder.FolderContent.Count);

            await ((IRefreshable)collection).RefreshAsync();
            var listed = collection.DocumentFolder.FolderContent;
            Assert.Equal(2, listed.Count);
            // The check expects a space after the colon, in the form that Serialize produces.
            Assert.Contains(listed, d => d.Id == "second" && d.Content.Contains("\"id\": \"second\""));
            Assert.Contains(listed, d => d.Content.Contains("\"name\": \"sample\""));
        }

        [Fact]
        public async Task QueriesNumberEveryResultAndFilter()
        {
            var collection = await NewCollectionAsync();
            for (int n = 1; n <= 3; n++)
            {
                await collection.CreateDocumentAsync("{ \"n\": " + n + " }");
            }

            // The default query text returns all three documents, numbered 1, 2 and 3.
            await collection.QueryResults.RefreshAsync();
            Assert.Equal(new[] { 1, 2, 3 }, collection.QueryResults.Select(r => r.Number));

            // Adding a WHERE clause leaves only the document with n = 2. Its number starts again
            // at 1, as the row numbering counts results rather than documents.
            collection.QueryContent += " WHERE c.n = 2";
            await collection.QueryResults.RefreshAsync();
            var result = Assert.Single(collection.QueryResults);
            Assert.Equal(1, result.Number);
            Assert.Equal(2, (int)Newtonsoft.Json.Linq.JObject.Parse(result.Content)["n"]);
        }

        [Fact]
        public async Task FolderRefreshPicksUpChangesOnTheService()
        {
            var account = await NewAccountAsync();
            var database = await account.CreateDbAsync(NewName("db"));
            // The folder itself implements IRefreshable, so it can be refreshed without going
            // through the database node.
            IRefreshable folder = database.CollectionFolder;
            await folder.RefreshAsync();
            Assert.Empty(database.CollectionFolder.FolderContent);

            var other = new AccountViewModel(account.Id, Key, new StudioViewModel());
            await other.DatabaseFolder.EnsureLoadedAsync();
            var name = NewName("c");
            // The collection is created through the other account's copy of the database, so this
            // database node only sees it after its own refresh.
            await other.DatabaseFolder.FolderContent.Single(d => d.Name == database.Name).CreateCollectionAsync(name);

            await folder.RefreshAsync();
            Assert.Equal(name, Assert.Single(database.CollectionFolder.FolderContent).Name);
        }

        [Fact]
        public async Task SelectionFlagsFollowTheSelectedNode()
        {
            var accounts = (await NewStudioAsync()).Accounts;
            var account = accounts[0];
            var database = await account.CreateDbAsync(NewName("db"));
            var collection = await database.CreateCollectionAsync(NewName("c"));
            await collection.CreateDocumentAsync(collection.DocumentContent);
            // There are seven nodes, one for each flag below and in the same order.
            object[] nodes = { account, account.DatabaseFolder, database, database.CollectionFolder, collection, collection.DocumentFolder, collection.DocumentFolder.FolderContent[0] };

            // The extra node, the collection's second artefact, matches none of the seven, so all
            // seven flags must be false for it.
            foreach (var node in nodes.Append(collection.Artefacts[1]))
            {
                accounts.SelectedValue = node;
                bool[] flags = { accounts.IsAccountSelected, accounts.IsDatabaseFolderSelected, accounts.IsDatabaseSelected, accounts.IsCollectionFolderSelected, accounts.IsCollectionSelected, accounts.IsDocumentFolderSelected, accounts.IsDocumentSelected };
                // For each node, only the flag at that node's position is true.
                Assert.Equal(nodes.Select(n => n == node), flags);
                // Every node except a document counts as refreshable.
                Assert.Equal(!(node is DocumentViewModel), accounts.IsRefreshableSelected);
            }
        }
    }
}
