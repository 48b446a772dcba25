/*
 * Runs an asynchronous action and turns any exception it throws into an error message box owned by
 * the caller's window, returning true on success and false after showing the error.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace Studio.DocumentDB
{
    public static class ErrorHelper
    {
        public async static Task<bool> HandleAsync(Func<Task> codeSection, DependencyObject windowChild, string errorFormat = null)
        {
            if (windowChild == null)
            {
                throw new ArgumentNullException("windowChild");
            }

            if (codeSection == null)
            {
                throw new ArgumentNullException("codeSection");
            }

            // A blank or missing format falls back to "{0}", so the box shows only the exception
            // message.
            if (string.IsNullOrWhiteSpace(errorFormat))
            {
                errorFormat = "{0}";
            }

            try
            {
                await codeSection();
                return true;
            }
            catch (Exception ex)
            {
                // Window.GetWindow finds the window holding windowChild, which then owns the
                // message box.
                MessageBox.Show(Window.GetWindow(windowChild), string.Format(errorFormat, ex.Message), "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
    }
}
