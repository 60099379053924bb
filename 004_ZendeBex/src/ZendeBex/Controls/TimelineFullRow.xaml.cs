using System.Windows;
using System.Windows.Controls;
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.Controls.ZendeBex.Controls
{
    /// <summary>
    /// Interaction logic for TimelineFullRow.xaml
    /// </summary>
    public partial class TimelineFullRow : UserControl
    {
        public TimelineFullRow()
        {
            this.InitializeComponent();
        }

        public ScrollViewer Viewer
        {
            get { return viewer; }
        }
    }
}
