/*
 * Code-behind of the logs window; it only loads the window's XAML.
 */
using System.Windows;

namespace WELVINIA.App.View
{
    public partial class LogsView : Window
    {
        public LogsView()
        {
            InitializeComponent();
        }
    }
}
