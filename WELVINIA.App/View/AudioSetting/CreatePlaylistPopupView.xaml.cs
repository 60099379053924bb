using System.Windows;

namespace WELVINIA.App.View.AudioSetting
{
    /// <summary>
    /// Interaction logic for CreatePlaylistPopupView.xaml
    /// </summary>
    public partial class CreatePlaylistPopupView : Window
    {
        /// <summary>
        /// The window's content and bindings all come from its XAML.
        /// </summary>
        public CreatePlaylistPopupView()
        {
            // Loads the XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
