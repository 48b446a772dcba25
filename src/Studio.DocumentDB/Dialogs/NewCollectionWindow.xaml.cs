/*
 * Asks for an id, creates a collection in the assigned Database while a modal wait window is
 * shown, and exposes the result through Collection. The caller must set Database first. OK stays
 * disabled while the id is blank or whitespace.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Model.DocumentDB;

namespace Studio.DocumentDB.Dialogs
{
    /// <summary>
    /// Interaction logic for NewCollectionWindow.xaml
    /// </summary>
    public partial class NewCollectionWindow : Window
    {
        public DatabaseViewModel Database { get; set; }

        public CollectionViewModel Collection { get; private set; }

        public NewCollectionWindow()
        {
            this.InitializeComponent();            
            // This runs after InitializeComponent has created idBox and okButton, so OK starts
            // disabled.
            this.ValidateForm();
        }

        private async void Ok_Click(object sender, RoutedEventArgs e)
        {
            await ErrorHelper.HandleAsync(async () =>
            {
                var id = this.idBox.Text;
                var task = this.Database.CreateCollectionAsync(id);
                WaitWindow wait = new WaitWindow() { WaitingTask = task };
                wait.Owner = Window.GetWindow(this);
                wait.ShowDialog();
                // ShowDialog blocks until the wait window closes. Awaiting the same task then
                // yields the collection or rethrows its failure, and in that case DialogResult is
                // never set.
                this.Collection = await task;
                this.DialogResult = true;
            }, this, "New Collection:  {0}");
        }

        private void idBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ValidateForm();
        }

        private void ValidateForm()
        {
            this.okButton.IsEnabled = !string.IsNullOrWhiteSpace(this.idBox.Text);
        }
    }
}
