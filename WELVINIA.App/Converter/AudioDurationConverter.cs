/*
 * Formats a numeric millisecond count as hours, minutes, seconds and tenths for display in
 * bindings; converting text back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WELVINIA.App.Converter
{
    /// <summary>
    /// Shows a duration in milliseconds as "hh:mm:ss.f".
    /// </summary>
    public class AudioDurationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // Any value System.Convert can turn into a double works. For example, 83500 ms becomes
            // "00:01:23.5". The hh field drops whole days.
            return TimeSpan.FromMilliseconds(System.Convert.ToDouble(value)).ToString(@"hh\:mm\:ss\.f");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
