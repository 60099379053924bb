/*
 * Turns a mouse position over a timeline row into the HourInDay under the pointer for a
 * multi-binding. It expects values[0] to be the TimelineRow, values[1] the Point and values[2] the
 * row's ScrollViewer, and returns null when the row or viewer is missing; only one-way conversion
 * is supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using WELVINIA.Controls.ZendeBex.Controls;

namespace WELVINIA.Controls.ZendeBex.Converter
{
    public class AddTimelineBlockConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TimelineRow currentRow = (TimelineRow)(values[0]);
            ScrollViewer rowViewer = (ScrollViewer)(values[2]);
            if (currentRow != null && rowViewer != null)
            {
                Point mousePosition = (Point)values[1];
                // Adds the scroll offset so the position is measured from the row's left edge,
                // then scales pixels to seconds; an offset of 100 plus X of 60 on a 1920-wide row
                // covering 86400 seconds gives 7200.
                int clickedSeconds = (int)((rowViewer.HorizontalOffset + mousePosition.X) * Framework.Domain.ProgramSetting.Program.HourInDay.Max.ToSeconds() / currentRow.Width);
                // Adds the row start time so the result is a time of day, not an offset into the
                // row.
                Framework.Domain.ProgramSetting.Program.HourInDay mouseInHourInDay = Framework.Domain.ProgramSetting.Program.HourInDay.Min.AddSeconds(clickedSeconds + Framework.Domain.ProgramSetting.Program.StartTimeTimelineRow.StartTimes.ToSeconds());
                return mouseInHourInDay;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter
            , System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IMultiValueConverter Members
    }
}
