using System.Windows;

namespace WELVINIA.App.View
{
    /// <summary>
    /// Main menu window (DataContext: MainViewModel).
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            // Loads the XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
