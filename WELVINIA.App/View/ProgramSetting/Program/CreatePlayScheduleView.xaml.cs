/*
 * Code-behind for the play schedule creation window; its OK button closes the window with a true
 * dialog result.
 */
using System.Windows;
using System.Windows.Controls;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.MessageBox;

namespace WELVINIA.App.View.ProgramSetting.Program
{
    /// <summary>
    /// Interaction logic for CreatePlayScheduleView.xaml
    /// </summary>
    public partial class CreatePlayScheduleView : Window
    {
        public CreatePlayScheduleView()
        {
            InitializeComponent();
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            // A true result makes the caller's ShowDialog return true once the window has closed.
            this.DialogResult = true;
            this.Close();
        }
    }
}
