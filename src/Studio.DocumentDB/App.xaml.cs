using System.Windows;

namespace Studio.DocumentDB
{
    /// <summary>
    /// The Studio's start: opens the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
