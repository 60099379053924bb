using System.ComponentModel;
using System.Windows;
using WELVINIA.App.ViewModel.AudioSetting;

namespace WELVINIA.App.View.AudioSetting
{
    /// <summary>
    /// Interaction logic for AudioPropertyFile.xaml: the properties of a wav file; stops its playback on close.
    /// </summary>
    public partial class AudioPropertyFile : Window
    {
        public AudioPropertyFile()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // The close button and every other way of closing end here, so playback stops. Any
            // other DataContext is skipped.
            AudioPropertyViewModel viewModel = DataContext as AudioPropertyViewModel;
            if (viewModel != null)
            {
                viewModel.Stop();
            }
        }
    }
}
