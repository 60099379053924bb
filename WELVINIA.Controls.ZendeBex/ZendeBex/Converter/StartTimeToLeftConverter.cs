/*
 * Multi-value converter that turns a block's Start into its Canvas.Left within a row. values[0] is
 * the row width and values[1] the block's HourInDay. The offset from
 * StartTimeTimelineRow.StartTimes is scaled to the width as a share of HourInDay.Max, and a start
 * earlier than the row's start wraps to the far end.
 */
using System;
using System.Windows.Data;
using WELVINIA.Controls.ZendeBex.Controls;
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.Controls.ZendeBex.Converter
{
    class StartTimeToLeftConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int width = 0;
            // An unparsable width leaves width at 0, so every block then lands at 0.
            int.TryParse(values[0].ToString(), out width);

            HourInDay start = values[1] as HourInDay;

            if (start == null)
            {
                return 0;
            }

            // Integer math truncates: in a 1000-pixel row, a start a quarter of Max after
            // StartTimes gives 250; a quarter before gives -250, which the wrap turns into 750.
            int left = ((start.ToSeconds() - StartTimeTimelineRow.StartTimes.ToSeconds()) * width / HourInDay.Max.ToSeconds());

            left = left < 0 ? left + width : left;

            return (double)left;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
