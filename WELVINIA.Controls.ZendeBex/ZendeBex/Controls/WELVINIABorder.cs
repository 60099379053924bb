/*
 * A Border that starts with a one-pixel light gray outline on every side.
 */
using System.Windows;
using System.Windows.Media;

namespace WELVINIA.Controls.ZendeBex.Controls
{
    public class WELVINIABorder : System.Windows.Controls.Border
    {
        public WELVINIABorder()
        {
            BorderThickness = new Thickness(1);
            BorderBrush = Brushes.LightGray;
        }
    }
}
