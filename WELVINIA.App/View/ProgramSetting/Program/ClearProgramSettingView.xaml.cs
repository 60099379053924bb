/*
 * Code-behind of the program setting clear dialog; it only loads the window's XAML.
 */
using System.Windows;

namespace WELVINIA.App.View.ProgramSetting.Program
{
    /// <summary>
    /// Interaction logic for ClearProgramSettingView.xaml
    /// </summary>
    public partial class ClearProgramSettingView : Window
    {
        public ClearProgramSettingView()
        {
            InitializeComponent();
        }
    }
}
