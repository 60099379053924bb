using System.Windows;

namespace WELVINIA.Infrastructure.MessageBox
{
    /// <summary>
    /// Finds the window a modal dialog belongs to.
    /// </summary>
    internal static class DialogOwner
    {
        /// <summary>
        /// The active window of the application, or its main window, when the caller runs on the application's thread;
        /// otherwise null.
        /// </summary>
        public static Window GetOwner()
        {
            Application application = Application.Current;
            if (application == null || !application.Dispatcher.CheckAccess())
            {
                return null;
            }

            foreach (Window window in application.Windows)
            {
                if (window.IsActive)
                {
                    return window;
                }
            }

            Window mainWindow = application.MainWindow;
            return mainWindow != null && mainWindow.IsVisible ? mainWindow : null;
        }
    }
}
