using System.Windows;

namespace WELVINIA.App.View.AudioSetting
{
    /// <summary>
    /// Interaction logic for AudioSettingMainView.xaml
    /// </summary>
    public partial class AudioSettingMainView : Window
    {
        /// <summary>
        /// The window has no code-behind logic and is defined by its XAML.
        /// </summary>
        public AudioSettingMainView()
        {
            InitializeComponent();
        }
    }
}
