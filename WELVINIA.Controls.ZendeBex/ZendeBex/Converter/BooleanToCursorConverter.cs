/*
 * One-way converter that unboxes the bound value as an int and picks a cursor: Operator.EqualLeft
 * gives the horizontal-resize cursor, Operator.NoEqualLeft the hand, and any other value the
 * arrow. A boxed bool or null fails the int cast, and ConvertBack always throws.
 */
using System;
using System.Windows.Data;
using System.Windows.Input;
using WELVINIA.Infrastructure.Enums;

namespace WELVINIA.Controls.ZendeBex.Converter
{
    class BooleanToCursorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = (int)value;
            switch (val)
            {
                case (int)Operator.EqualLeft:
                    return Cursors.SizeWE;
                case (int)Operator.NoEqualLeft:
                    return Cursors.Hand;
                default:
                    return Cursors.Arrow;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
