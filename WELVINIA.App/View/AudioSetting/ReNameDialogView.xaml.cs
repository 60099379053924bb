using System.Windows;

namespace WELVINIA.App.View.AudioSetting
{
    /// <summary>
    /// Interaction logic for ReNameDialogView.xaml.
    /// The view model closes the dialog through its Close event after OK; Cancel closes it here.
    /// </summary>
    public partial class ReNameDialogView : Window
    {
        public ReNameDialogView()
        {
            InitializeComponent();
            // Focus is given on Loaded, because an element cannot take focus before it is in the
            // visual tree.
            Loaded += (sender, e) => nameBox.Focus();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
