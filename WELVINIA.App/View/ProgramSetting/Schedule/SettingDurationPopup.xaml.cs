using System.Windows;

namespace WELVINIA.App.View.ProgramSetting.Schedule
{
    /// <summary>
    /// Interaction logic for SettingDurationPopup.xaml
    /// </summary>
    public partial class SettingDurationPopup : Window
    {
        public SettingDurationPopup()
        {
            // Loads the XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
