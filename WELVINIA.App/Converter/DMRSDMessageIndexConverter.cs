using System;
using System.Globalization;
using System.Windows.Data;
using WELVINIA.Framework.Domain.AudioSetting;

namespace WELVINIA.App.Converter
{
    /// <summary>
    /// Shows the row of an SD message grid by the ID of its SD message (e.g. "MSG001").
    /// </summary>
    public class DMRSDMessageIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a DMRSDMessage, including null, shows as empty text instead of
            // throwing.
            DMRSDMessage message = value as DMRSDMessage;
            return message != null ? message.ID : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
