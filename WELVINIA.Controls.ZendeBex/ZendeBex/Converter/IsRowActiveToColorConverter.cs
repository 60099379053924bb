/*
 * One-way converter that maps a row-active flag to a background brush: true gives light gray and
 * false gives transparent. The value must be a boxed bool or the cast throws, and ConvertBack
 * always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace WELVINIA.Controls.ZendeBex.Converter
{
    class IsRowActiveToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Boolean active = (Boolean)value;
            if (active)
            {
                return Brushes.LightGray;
            }        
            return Brushes.Transparent ;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
