using System.Windows;

namespace WELVINIA.App.View
{
    /// <summary>
    /// Unit information popup of the remote control screen (DataContext: UnitInfoViewModel)
    /// </summary>
    public partial class UnitInfoView : Window
    {
        public UnitInfoView()
        {
            // Loads the XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
