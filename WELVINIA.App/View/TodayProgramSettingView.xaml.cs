using System.Windows;

namespace WELVINIA.App.View
{
    /// <summary>
    /// Interaction logic for TodayProgramSettingView.xaml
    /// </summary>
    public partial class TodayProgramSettingView : Window
    {
        public TodayProgramSettingView()
        {
            // Loads the XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
