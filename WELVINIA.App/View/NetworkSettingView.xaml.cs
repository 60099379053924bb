/*
 * Code-behind of the network setting window; it only loads the window's XAML.
 */
using System.Windows;

namespace WELVINIA.App.View
{
    public partial class NetworkSettingView : Window
    {
        public NetworkSettingView()
        {
            InitializeComponent();
        }
    }
}
