using System.Windows;
using Model.DocumentDB;

namespace Studio.DocumentDB
{
    /// <summary>
    /// The Studio's window: the toolbar, the tree of saved accounts, and the document viewer or
    /// query editor for the selected node.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly StudioViewModel _studio = new StudioViewModel();

        public MainWindow()
        {
            InitializeComponent();
            DataContext = _studio;
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            await ErrorHelper.HandleAsync(() => _studio.Accounts.RefreshAsync(), this, "Loading accounts:  {0}");
        }

        private async void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            _studio.Accounts.SelectedValue = e.NewValue;
            // A folder loads its content when it is first selected, so that it can be opened.
            var folder = e.NewValue as FolderViewModel;
            if (folder != null)
            {
                await ErrorHelper.HandleAsync(() => folder.EnsureLoadedAsync(), this);
            }
        }
    }
}
