/*
 * Code-behind for the timeline header row; beyond loading its XAML it only exposes the named
 * ScrollViewer as Viewer.
 */
using System.Windows;
using System.Windows.Controls;

namespace WELVINIA.Controls.ZendeBex.Controls
{
    /// <summary>
    /// Interaction logic for TimelineFullRowHeader.xaml
    /// </summary>
    public partial class TimelineFullRowHeader : UserControl
    {
        public TimelineFullRowHeader()
        {
            this.InitializeComponent();
        }

        public ScrollViewer Viewer
        {
            get { return viewer; }
        }
    }
}
