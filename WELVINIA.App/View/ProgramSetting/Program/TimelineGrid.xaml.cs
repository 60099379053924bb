using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WELVINIA.App.ViewModel.ProgramSetting.Program;
using WELVINIA.Controls.ZendeBex.Controls;

namespace WELVINIA.App.View.ProgramSetting.Program
{
    /// <summary>
    /// Interaction logic for TimelineGrid.xaml: the time header and the rows of one timeline grid
    /// </summary>
    public partial class TimelineGrid : UserControl
    {
        public TimelineGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The horizontal scroll viewers of the header and of every row, kept in step by the program editor
        /// </summary>
        public IEnumerable<ScrollViewer> Viewers
        {
            get
            {
                // Each read builds a new list. Rows created afterwards are missing from an earlier
                // list, so read it again after the rows change.
                var viewers = new List<ScrollViewer>();
                viewers.Add(header.Viewer);
                CollectRowViewers(rows, viewers);
                return viewers;
            }
        }

        /// <summary>
        /// A drag that ends over the column header ends without a step
        /// </summary>
        private void ColumnHeader_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var grid = DataContext as TimelineGridViewModel;
            if (grid != null)
            {
                grid.MouseUpCommand.Execute(null);
            }
        }

        private static void CollectRowViewers(DependencyObject parent, List<ScrollViewer> viewers)
        {
            // Walks the visual tree depth first and stops at each TimelineFullRow. Only rows
            // already generated are found.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                var row = child as TimelineFullRow;
                if (row != null)
                {
                    viewers.Add(row.Viewer);
                }
                else
                {
                    CollectRowViewers(child, viewers);
                }
            }
        }
    }
}
