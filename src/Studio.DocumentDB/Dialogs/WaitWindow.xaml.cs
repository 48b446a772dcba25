namespace Studio.DocumentDB.Dialogs
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using System.Windows;

    /// <summary>
    /// Interaction logic for WaitWindow.xaml.
    /// </summary>
    public partial class WaitWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the WaitWindow class.
        /// </summary>
        public WaitWindow()
        {
            this.InitializeComponent();       
        }

        /// <summary>
        /// Gets or sets WaitingTask.
        /// </summary>
        public Task WaitingTask { get; set; }
        
        /// <summary>
        /// WaitWindow window activated event handler.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private async void Window_Activated(object sender, EventArgs e)
        {
            // WaitingTask must be assigned before ShowDialog, because the wait starts on
            // activation and not in the constructor.
            if (this.WaitingTask == null) { throw new ArgumentNullException("WaitingTask is null"); }

            // Activated fires again whenever the user returns to the window; the wait runs once.
            this.Activated -= this.Window_Activated;

            // Disable window.
            var originalState = this.Owner.IsEnabled;
            // The owner's earlier enabled state is restored afterwards, rather than the owner
            // being forced back on.
            try
            {
                this.Owner.IsEnabled = false;
                await this.WaitingTask;
                this.DialogResult = true;
            }
            catch
            {
                // The exception is dropped here. The caller sees it by awaiting WaitingTask
                // itself.
                this.DialogResult = false;
            }
            finally
            {
                // Close window and enable owner.
                this.Owner.IsEnabled = originalState;
                this.Close();
            }
       }

        /// <summary>
        /// Window closing event handler.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Refuses to close while the task is still running, so the user can't dismiss the wait
            // before the work ends. Any finished state lets the window close.
            if (this.WaitingTask != null && !this.WaitingTask.IsCompleted && !this.WaitingTask.IsCanceled && !this.WaitingTask.IsFaulted)
            {
                e.Cancel = true;
            }
        }
    }
}
