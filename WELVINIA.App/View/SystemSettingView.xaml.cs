/*
 * Window that only loads its XAML content and has no logic of its own.
 */
using System.Windows;

namespace WELVINIA.App.View
{
    public partial class SystemSettingView : Window
    {
        public SystemSettingView()
        {
            InitializeComponent();
        }
    }
}
