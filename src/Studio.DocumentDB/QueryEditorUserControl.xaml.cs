namespace Studio.DocumentDB
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Model.DocumentDB;

    /// <summary>
    /// Interaction logic for QueryEditorUserControl.xaml.
    /// </summary>
    public partial class QueryEditorUserControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the QueryEditorUserControl class.
        /// </summary>
        public QueryEditorUserControl()
        {
            this.InitializeComponent();
        }

        #region Event Handlers

        /// <summary>
        /// Query editor user control visibility change event handler.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (object.Equals(e.NewValue, true))
            {
                // The query editor should be visible only if specific collection is selected.
                if (!(this.DataContext is CollectionViewModel))
                {
                    throw new InvalidOperationException("Requires a collection as DataContext");
                }
            }
        }

        /// <summary>
        /// User control execute button click event handler.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private async void Execute_Click(object sender, RoutedEventArgs e)
        {
            await this.ExecuteQueryAsync();
        }

        /// <summary>
        /// Query editor user control key down event handler.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private async void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyDown bubbles, so F5 reaches this handler only while focus is inside the control.
            // e.Handled is left false, so ancestors also receive the key.
            if (e.Key == Key.F5)
            {
                // F5 and the Execute button both go through ExecuteQueryAsync, so both get the
                // same error handling and telemetry.
                await this.ExecuteQueryAsync();
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Refreshes the left results pane with the query as its input.
        /// Handles errors as required and records telemetry.
        /// </summary>
        /// <returns>Task to wait on.</returns>
        private async Task ExecuteQueryAsync()
        {
            // Try to access and update query results.
            await ErrorHelper.HandleAsync(
                () => this.ExecuteQueryHelperAsync(),                
                this,
                "Query error:  {0}");

            // Record telemetry event. Info is in Partition and Collection Ids.
            Telemetry.Instance.UseFeature(Telemetry.Feature.Query);
        }

        /// <summary>
        /// Execution helper that refreshes the left results pane with the query as its input.
        /// </summary>
        /// <returns>Task to wait on.</returns>
        private Task ExecuteQueryHelperAsync()
        {
            // Update query results.
            var collection = this.DataContext as CollectionViewModel;
            // Relies on DataContext being a CollectionViewModel. Otherwise collection is null and
            // this line throws inside the delegate given to ErrorHelper.HandleAsync. The task is
            // returned here without being awaited, and is awaited through ErrorHelper.
            return collection.QueryResults.RefreshAsync();
        }

        #endregion
    }
}
