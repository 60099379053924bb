/*
 * Window that only loads its XAML content and has no logic of its own.
 */
using System.Windows;

namespace WELVINIA.App.View.UnitSetting
{
    public partial class UnitSettingView : Window
    {
        public UnitSettingView()
        {
            InitializeComponent();
        }
    }
}
