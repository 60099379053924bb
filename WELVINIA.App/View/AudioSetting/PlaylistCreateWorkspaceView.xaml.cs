/*
 * Code-behind of the playlist creation workspace user control; it only loads the control's XAML
 * content.
 */
using System.Windows.Controls;

namespace WELVINIA.App.View.AudioSetting
{
    /// <summary>
    /// Interaction logic for PlaylistCreateWorkspaceView.xaml
    /// </summary>
    public partial class PlaylistCreateWorkspaceView : UserControl
    {
        public PlaylistCreateWorkspaceView()
        {
            InitializeComponent();
        }
    }
}
