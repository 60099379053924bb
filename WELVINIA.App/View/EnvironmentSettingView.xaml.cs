/*
 * Code-behind of the environment setting window; it only loads the window's XAML.
 */
using System.Windows;

namespace WELVINIA.App.View
{
    public partial class EnvironmentSettingView : Window
    {
        public EnvironmentSettingView()
        {
            InitializeComponent();
        }
    }
}
