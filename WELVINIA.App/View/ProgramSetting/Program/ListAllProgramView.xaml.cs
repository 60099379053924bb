/*
 * Code-behind of the window listing all programs; its Close button shuts the window directly from
 * code-behind.
 */
using System.Windows;

namespace WELVINIA.App.View.ProgramSetting.Program
{
    /// <summary>
    /// Interaction logic for ListAllProgramView.xaml
    /// </summary>
    public partial class ListAllProgramView : Window
    {
        public ListAllProgramView()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
