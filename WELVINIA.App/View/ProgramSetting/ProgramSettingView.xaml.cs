using System.Windows;

namespace WELVINIA.App.View.ProgramSetting
{
    /// <summary>
    /// Interaction logic for ProgramSettingView.xaml
    /// </summary>
    public partial class ProgramSettingView : Window
    {
        /// <summary>
        /// Loads the XAML; named elements exist only after this call.
        /// </summary>
        public ProgramSettingView()
        {
            InitializeComponent();
        }
    }
}
