namespace Studio.DocumentDB
{
    using System.Windows;
    using System.Windows.Controls;
    using Model.DocumentDB;

    /// <summary>
    /// Interaction logic for DocumentViewerUserControl.xaml.
    /// </summary>
    public partial class DocumentViewerUserControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the DocumentViewerUserControl class.
        /// </summary>
        public DocumentViewerUserControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Event handler for viewer data context change events.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Counts every DataContext change, including a change to null. It does not count each
            // control that is created.
            Telemetry.Instance.UseFeature(Telemetry.Feature.Document);
        }
    }
}
