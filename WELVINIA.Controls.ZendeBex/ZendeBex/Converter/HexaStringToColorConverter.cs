/*
 * One-way converter that parses a color string with BrushConverter and returns the resulting
 * SolidColorBrush, or null when the parsed brush is of another type; ConvertBack always throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace WELVINIA.Controls.ZendeBex.Converter
{
    class HexaStringToColorConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return new BrushConverter().ConvertFrom(value) as SolidColorBrush;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
