using System.ComponentModel;
using System.Windows;
using WELVINIA.App.ViewModel.AudioSetting;

namespace WELVINIA.App.View.AudioSetting
{
    /// <summary>
    /// Interaction logic for PlayBackPlayList.xaml: plays a file, an SD message or a playlist;
    /// starts the playback when shown and stops it on close.
    /// </summary>
    public partial class PlayBackPlayList : Window
    {
        public PlayBackPlayList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Playback starts when the window is shown, not when it is constructed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A DataContext of another type, or none, leaves the playback untouched.
            PlayAudioFileViewModel viewModel = DataContext as PlayAudioFileViewModel;
            if (viewModel != null)
            {
                viewModel.Init();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is raised by Close() and by the title bar alike, so playback stops on every
            // close.
            PlayAudioFileViewModel viewModel = DataContext as PlayAudioFileViewModel;
            if (viewModel != null)
            {
                viewModel.Closing();
            }
        }
    }
}
