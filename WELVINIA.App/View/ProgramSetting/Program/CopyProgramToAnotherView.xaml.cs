/*
 * Code-behind for the copy-program dialog window; its button closes the window with a false dialog
 * result.
 */
using System.Windows;
using System.Windows.Controls;
using WELVINIA.Framework.Domain;

namespace WELVINIA.App.View.ProgramSetting.Program
{
    /// <summary>
    /// Interaction logic for CopyProgramToAnotherView.xaml
    /// </summary>
    public partial class CopyProgramToAnotherView : Window
    {
        public CopyProgramToAnotherView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A false result makes the caller's ShowDialog return false, so the caller can treat
            // the dialog as dismissed.
            this.DialogResult = false;
            this.Close();
        }
    }
}
