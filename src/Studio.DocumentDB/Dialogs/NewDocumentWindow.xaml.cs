/*
 * Lets the user type JSON text and has the assigned Collection create a document from it. The
 * window binds to that collection and gives back no result object. OK stays disabled while the
 * text is blank, and a modal wait window covers the creation.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Model.DocumentDB;

namespace Studio.DocumentDB.Dialogs
{
    /// <summary>
    /// Interaction logic for NewDocumentWindow.xaml
    /// </summary>
    public partial class NewDocumentWindow : Window
    {
        public CollectionViewModel Collection { get; set; }

        public NewDocumentWindow()
        {
            this.InitializeComponent();            
            this.ValidateForm();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // The data context is set here, not in the constructor, so a Collection assigned after
            // construction but before the window is shown is still bound. Every activation rebinds
            // it.
            this.DataContext = this.Collection;
        }

        private async void Ok_Click(object sender, RoutedEventArgs e)
        {
            await ErrorHelper.HandleAsync(async () =>
            {
                var json = this.docText.Text;
                var task = this.Collection.CreateDocumentAsync(json);
                WaitWindow wait = new WaitWindow() { WaitingTask = task };
                wait.Owner = Window.GetWindow(this);
                wait.ShowDialog();
                // The created document is discarded. Awaiting the task only surfaces a failure
                // before the dialog reports success.
                await task;
                this.DialogResult = true;
            }, this, "New Document:  {0}");
        }

        private void ValidateForm()
        {
            // Only emptiness is checked here. Whether the text is valid JSON is decided by
            // CreateDocumentAsync.
            this.okButton.IsEnabled = !string.IsNullOrWhiteSpace(this.docText.Text);
        }

        private void docText_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ValidateForm();
        }
    }
}
