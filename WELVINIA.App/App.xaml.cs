using System.Windows;

namespace WELVINIA.App
{
    /// <summary>
    /// The WELVINIA application: opens the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
