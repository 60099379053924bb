/*
 * Formats byte counts as whole kilobytes with thousands separators for bindings; FileSizeToString
 * is public and static, so code outside bindings can use the same format.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WELVINIA.App.Converter
{
    /// <summary>
    /// Shows a file size in bytes as kilobytes, e.g. "1,024 KB".
    /// </summary>
    public class FileSizeConverter : IValueConverter
    {
        public static string FileSizeToString(long bytes)
        {
            // Rounds up, so 1 byte shows "1 KB", 1025 bytes "2 KB" and 0 bytes "0 KB"; the group
            // separator follows the current culture.
            return string.Format("{0:#,0} KB", Math.Ceiling(bytes / 1024.0));
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return FileSizeToString(System.Convert.ToInt64(value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
