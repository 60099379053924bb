/*
 * Code-behind of the time change dialog; its Cancel button closes the window directly, without
 * going through the view model.
 */
using System.Windows;

namespace WELVINIA.App.View.ProgramSetting.Program
{
    /// <summary>
    /// Interaction logic for ChangeTimeView.xaml
    /// </summary>
    public partial class ChangeTimeView : Window
    {
        public ChangeTimeView()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
