/*
 * Handles the studio toolbar buttons by reading the StudioViewModel from the control's DataContext
 * and the item selected in its account tree, then opening a modal dialog or running an async
 * refresh or delete. Creation handlers find the owning account or database by matching the
 * selected folder node, by reference, against the folders of the view-model tree. Removal handlers
 * ask for Yes/No confirmation, run the delete task behind a modal WaitWindow, then await that task
 * so a failure reaches an error box.
 */
using Model.DocumentDB;
using Studio.DocumentDB.Dialogs;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Studio.DocumentDB
{
    /// <summary>
    /// Interaction logic for ToolBarUserControl.xaml
    /// </summary>
    public partial class ToolBarUserControl : UserControl
    {
        public ToolBarUserControl()
        {
            InitializeComponent();
        }

        private void Connect_Click(object sender, RoutedEventArgs e)
        {
            // Each handler returns without action when the DataContext is not a StudioViewModel.
            StudioViewModel sm = this.DataContext as StudioViewModel;
            if (sm == null) return;

            AccountCredentialsWindow ac = new AccountCredentialsWindow();
            ac.Studio = sm;
            ac.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Setting the owner lets CenterOwner center the dialog over the hosting window.
            ac.Owner = Window.GetWindow(this);
            // The dialog checks, adds and saves the account on OK, so cancelling leaves the stored
            // accounts unchanged.
            ac.ShowDialog();
        }

        private async void Refresh_Click(object sender, RoutedEventArgs e)
        {
            StudioViewModel sm = this.DataContext as StudioViewModel;
            if (sm == null) return;

            // Only a selected item implementing IRefreshable can refresh, so any other selection
            // makes the button do nothing.
            IRefreshable r = sm.Accounts.SelectedValue as IRefreshable;
            if (r == null) return;

            // In an async void handler an uncaught exception would surface on the UI dispatcher,
            // so failures are shown as a message box instead.
            try
            {
                await r.RefreshAsync();


            }
            catch (Exception ex)
            {
                MessageBox.Show(Window.GetWindow(this), "Refresh:  " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        private void NewDB_Click(object sender, RoutedEventArgs e)
        {
            StudioViewModel sm = this.DataContext as StudioViewModel;
            if (sm == null) return;

            var dbFolder = sm.Accounts.SelectedValue;
            // The selection is matched against each account's DatabaseFolder object by identity
            // rather than equality, so the selected folder node identifies the account it belongs
            // to.
            var accountQ = from a in sm.Accounts
                           where object.ReferenceEquals(dbFolder, a.DatabaseFolder)
                           select a;

            AccountViewModel av = accountQ.First();
            NewDbWindow ndw = new NewDbWindow();
            ndw.Account = av;
            ndw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ndw.Owner = Window.GetWindow(this);
            ndw.ShowDialog();
        }

        private async void RemoveDB_Click(object sender, RoutedEventArgs e)
        {
            StudioViewModel sm = this.DataContext as StudioViewModel;
            if (sm == null) return;

            DatabaseViewModel db = sm.Accounts.SelectedValue as DatabaseViewModel;
            // Every database of every account is flattened into one sequence, and the account
            // whose database folder holds the selected database object is kept.
            var accountQ = from a1 in sm.Accounts from d1 in a1.DatabaseFolder.FolderContent
                           where object.ReferenceEquals(db, d1)
                           select a1;

            AccountViewModel av = accountQ.First();

            MessageBoxResult result = MessageBox.Show(Window.GetWindow(this), "How you sure you want to destroy database '" + db.Name + "'?",
                "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Any answer but Yes, including closing the box, cancels before anything is deleted.
            if (result != MessageBoxResult.Yes) return;

            try
            {
                WaitWindow ww = new WaitWindow();
                // The delete starts here, before the wait window opens; ShowDialog blocks until
                // that window closes, and awaiting the same task afterwards rethrows any fault
                // into the catch below.
                ww.WaitingTask = av.DeleteDatabaseAsync(db);
                ww.Owner = Window.GetWindow(this);
                ww.ShowDialog();
                await ww.WaitingTask;

            }
            catch (Exception ex)
            {
                MessageBox.Show(Window.GetWindow(this), "Delete DB:  " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }            
        }

        private void NewCollection_Click(object sender, RoutedEventArgs e)
        {
            StudioViewModel sm = this.DataContext as StudioViewModel;
            if (sm == null) return;

            var collectionFolder = sm.Accounts.SelectedValue;
            // This matching runs one level deeper than for new databases, comparing the selection
            // with each database's CollectionFolder to find the database that will receive the
            // collection.
            var dbQ = from a in sm.Accounts from d in a.DatabaseFolder.FolderContent
                      where object.ReferenceEquals(collectionFolder, d.CollectionFolder)
                      select d;

            DatabaseViewModel db = dbQ.First();
            NewCollectionWindow ncw = new NewCollectionWindow();
            ncw.Database = db;
            ncw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ncw.Owner = Window.GetWindow(this);
            ncw.ShowDialog();
        }

        private async void RemoveCollection_Click(object sender, RoutedEventArgs e)
        {
            StudioViewModel sm = this.DataContext as StudioViewModel;
            if (sm == null) return;

            CollectionViewModel collection = sm.Accounts.SelectedValue as CollectionViewModel;
            // All collections of all databases of all accounts are flattened, and the database
            // containing the selected collection is kept.
            var dbQ = from a1 in sm.Accounts from d1 in a1.DatabaseFolder.FolderContent from c1 in d1.CollectionFolder.FolderContent
                       where object.ReferenceEquals(collection, c1)
                       select d1;

            DatabaseViewModel db = dbQ.First();

            MessageBoxResult result = MessageBox.Show(Window.GetWindow(this), "How you sure you want to destroy collection '" + collection.Name + "'?",
                "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes) return;

            try
            {
                WaitWindow ww = new WaitWindow();
                // The collection is deleted through its parent database, which is why the database
                // is looked up first.
                ww.WaitingTask = db.DeleteCollectionAsync(collection);
                ww.Owner = Window.GetWindow(this);
                ww.ShowDialog();
                await ww.WaitingTask;
            }
            catch (Exception ex)
            {
                MessageBox.Show(Window.GetWindow(this), "Delete collection:  " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }            
        }
    }
}
