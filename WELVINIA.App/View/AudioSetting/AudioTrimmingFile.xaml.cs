using System.ComponentModel;
using System.Windows;
using WELVINIA.App.ViewModel.AudioSetting;

namespace WELVINIA.App.View.AudioSetting
{
    /// <summary>
    /// Interaction logic for AudioTrimmingFile.xaml: trims a wav file; stops the playback and frees the file on close.
    /// </summary>
    public partial class AudioTrimmingFile : Window
    {
        public AudioTrimmingFile()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Every way of closing ends here, so playback stops and the file is freed. Any other
            // DataContext is skipped.
            AudioTrimmingFileViewModel viewModel = DataContext as AudioTrimmingFileViewModel;
            if (viewModel != null)
            {
                viewModel.Closing();
            }
        }
    }
}
