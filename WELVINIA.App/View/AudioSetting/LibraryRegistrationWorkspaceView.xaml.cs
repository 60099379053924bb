/*
 * Code-behind of the library registration workspace user control; it only loads the control's XAML
 * content.
 */
using System.Windows.Controls;

namespace WELVINIA.App.View.AudioSetting
{
    /// <summary>
    /// Interaction logic for LibraryRegistrationWorkspaceView.xaml
    /// </summary>
    public partial class LibraryRegistrationWorkspaceView : UserControl
    {
        public LibraryRegistrationWorkspaceView()
        {
            InitializeComponent();
        }
    }
}
