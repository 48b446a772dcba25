/*
 * Asks for an id, has the assigned Account create a database with it, and exposes the result
 * through Database. Account must be set before OK is pressed. A modal wait window covers the
 * creation, and the call runs inside ErrorHelper.HandleAsync together with this window and a
 * format string.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Model.DocumentDB;

namespace Studio.DocumentDB.Dialogs
{
    /// <summary>
    /// Interaction logic for NewDbWindow.xaml
    /// </summary>
    public partial class NewDbWindow : Window
    {
        public AccountViewModel Account { get; set; }

        public DatabaseViewModel Database { get; private set; }

        public NewDbWindow()
        {
            this.InitializeComponent();            
            // The whitespace check leaves OK disabled until the id box holds a visible character.
            this.ValidateForm();
        }

        private async void Ok_Click(object sender, RoutedEventArgs e)
        {
            await ErrorHelper.HandleAsync(async () =>
            {
                var id = this.idBox.Text;
                var task = this.Account.CreateDbAsync(id);
                WaitWindow wait = new WaitWindow() { WaitingTask = task };
                wait.Owner = Window.GetWindow(this);
                wait.ShowDialog();
                this.Database = await task;
                // Setting DialogResult to true closes this window when it was opened with
                // ShowDialog.
                this.DialogResult = true;
            }, this, "New DB:  {0}");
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
