/*
 * Draws the vertical cell lines of one timeline row as a Shape. Its geometry holds Lines open,
 * unfilled segments from y = 0 down to Utilities.RowHeight, spaced OffSet pixels apart from x = 0,
 * and stroked light gray. The geometry is rebuilt from the current property values each time WPF
 * reads DefiningGeometry.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace WELVINIA.Controls.ZendeBex.Controls
{
    class RowCellLineGeometry : System.Windows.Shapes.Shape
    {
        public RowCellLineGeometry(int offset, int lines)
        {
            OffSet = offset;
            Lines = lines;
            Stroke = Brushes.LightGray;
        }

        protected override Geometry DefiningGeometry
        {
            get { return GetCellGeometry(); }
        }

        private Geometry GetCellGeometry()
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                for (int i = 0; i < Lines; i++)
                {
                    ctx.BeginFigure(new Point(i * OffSet, 0), false, false);

                    ctx.LineTo(new Point(i * OffSet, Utilities.RowHeight), true, false);
                }
            }
            return geometry;
        }

        public int OffSet { get; set; }

        public int Lines { get; set; }
    }
}
