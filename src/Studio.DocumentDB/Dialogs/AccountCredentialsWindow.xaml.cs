namespace Studio.DocumentDB.Dialogs
{
    using System;
    using System.Threading.Tasks;
    using Model.DocumentDB;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AccountCredentialsWindow.xaml.
    /// </summary>
    public partial class AccountCredentialsWindow : Window
    {
        /// <summary>
        /// Backing field for the <see cref="Studio"/> property.
        /// </summary>
        private StudioViewModel _studio;

        /// <summary>
        /// Initializes a new instance of the AccountCredentialsWindow class.
        /// </summary>
        public AccountCredentialsWindow()
        {
            // InitializeComponent must run first, so that okButton and both text boxes exist
            // before ValidateForm reads them.
            this.InitializeComponent();
            // Both boxes start empty, so the OK button starts disabled until an id and a key are
            // entered.
            this.ValidateForm();            
        }

        /// <summary>
        /// Gets or sets the Studio to interact with.
        /// </summary>
        public StudioViewModel Studio
        {
            get { return this._studio; }
            set { this._studio = value; }
        }
        
        #region Event Handlers

        /// <summary>
        /// Ok button click event handler.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private async void Ok_Click(object sender, RoutedEventArgs e)
        {
            // With no Studio set, OK does nothing and the dialog stays open, because there is no
            // account list to add to.
            if (this.Studio != null)
            {
                // Check whether the credentials work.
                await ErrorHelper.HandleAsync(
                    () => this.CreateAccountModelAsync(), 
                    this, 
                    "Credentials aren't working:  {0}");
            }
        }

        /// <summary>
        /// Id textbox change event handler.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void idBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ValidateForm();
        }

        /// <summary>
        /// Key textbox change event handler.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void keyBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.ValidateForm();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Checks the form for validity, and enables Ok button accordingly.
        /// </summary>
        private void ValidateForm()
        {
            // Text made only of whitespace counts as empty. Both fields must hold something.
            this.okButton.IsEnabled = !string.IsNullOrWhiteSpace(this.idBox.Text)
                && !string.IsNullOrWhiteSpace(this.keyBox.Text);
        }

        /// <summary>
        /// Hits the service to create an account model.
        /// </summary>
        /// <returns>Task to wait on.</returns>
        private async Task CreateAccountModelAsync()
        {
            // Create and validate the account model.
            var id = this.idBox.Text;
            var key = this.keyBox.Text;
            var account = new AccountViewModel(id, key, this._studio);
            var ww = new WaitWindow();
            // The save starts here, before the wait window is shown, so it is already running when
            // ShowDialog blocks.
            ww.WaitingTask = this.SaveNewAcountAsync(account);
            ww.Owner = Window.GetWindow(this);
            // Blocks until WaitWindow closes itself once the task finishes, whether the task
            // succeeded or failed.
            ww.ShowDialog();
            // WaitWindow drops the task's exception. Awaiting the same task again rethrows it
            // here, so ErrorHelper reports it and DialogResult is never set.
            await ww.WaitingTask;

            // Reached only after a successful save. Setting DialogResult closes this dialog.
            this.DialogResult = true;
        }

        /// <summary>
        /// Hits the service to add validate the state of the account model and add it to the studio's accounts.
        /// </summary>
        /// <param name="account">Account model to validate and add.</param>
        /// <returns>Task to await on.</returns>
        private async Task SaveNewAcountAsync(AccountViewModel account)
        {
            await account.IsValidAsync();
            // The account is added only after IsValidAsync completes without throwing, so an
            // account that fails the check is never added or saved.
            this.Studio.Accounts.AddAccount(account);
            await this.Studio.Accounts.SaveAsync();
        }

        #endregion
    }
}
