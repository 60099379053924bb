/*
 * Code-behind of the SD message registration workspace user control; it only loads the control's
 * XAML content.
 */
using System.Windows.Controls;

namespace WELVINIA.App.View.AudioSetting
{
    /// <summary>
    /// Interaction logic for SDMessageRegistrationWorkSpaceView.xaml
    /// </summary>
    public partial class SDMessageRegistrationWorkSpaceView : UserControl
    {
        public SDMessageRegistrationWorkSpaceView()
        {
            InitializeComponent();
        }
    }
}
