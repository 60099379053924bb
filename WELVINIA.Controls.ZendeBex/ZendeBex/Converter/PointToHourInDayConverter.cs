/*
 * Maps a pointer position on a scrolled TimelineRow to a time of day with the same arithmetic as
 * AddTimelineBlockConverter, but returns a list holding both the original Point and the HourInDay,
 * so one binding target receives both the location and the time. Inputs are the row, the Point and
 * the ScrollViewer in that order, and the result is null when the row or viewer is missing.
 * ConvertBack always throws.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WELVINIA.Controls.ZendeBex.Converter
{
    public class PointToHourInDayConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            List<object> convertedObjects = new List<object>();
            Controls.TimelineRow currentRow = (Controls.TimelineRow)(values[0]);
            ScrollViewer rowViewer = (ScrollViewer)(values[2]);
            if (rowViewer != null && currentRow != null)
            {
                Point mousePosition = (Point)values[1];
                int clickedSeconds = (int)((rowViewer.HorizontalOffset + mousePosition.X) * Framework.Domain.ProgramSetting.Program.HourInDay.Max.ToSeconds() / currentRow.Width);
                // List order is fixed: index 0 is the Point and index 1 is the HourInDay.
                convertedObjects.Add(mousePosition);
                convertedObjects.Add(Framework.Domain.ProgramSetting.Program.HourInDay.Min
                        .AddSeconds(clickedSeconds + Framework.Domain.ProgramSetting.Program.StartTimeTimelineRow.StartTimes.ToSeconds()));
                return convertedObjects;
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
