/*
 * Multi-value converter that sizes a block on the row. values[0] is the row width and values[1]
 * the TimeBlockModel bound as a whole. The block's duration in seconds becomes pixels as a share
 * of HourInDay.Max, with a floor of 1, and a block whose End falls before the row's start time is
 * measured through the end of the day.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using WELVINIA.Controls.ZendeBex.Controls;
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.Controls.ZendeBex.Converter
{
    class WidthBlockConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                int width = 0;

                TimeBlockModel block = values[1] as TimeBlockModel;

                if (block != null && int.TryParse(values[0].ToString(), out width))
                {
                    HourInDay start = block != null ? block.Start : null;
                    HourInDay end = block != null ? block.End : null;        
                    double duration = 0 ;
                    // With no End the block is open and gets width 1; an End equal to Start gives
                    // 0 seconds, which the floor also raises to 1.
                    if (end != null)
                    {
                        if(end.ToSeconds() == start.ToSeconds() )
                        {
                            duration = 0;
                        }
                        else if(
                            end.ToSeconds() <= StartTimeTimelineRow.StartTimes.ToSeconds() &&
                            start.ToSeconds() >= StartTimeTimelineRow.StartTimes.ToSeconds()
                            )
                        {
                            // End at or before the row start while Start is at or after it means
                            // the block runs past the day's end: with the row at 06:00, a block
                            // from 22:00 to 02:00 measures 02:00 + Max − 22:00.
                            duration = end.ToSeconds() + HourInDay.Max.ToSeconds() - start.ToSeconds();
                        }
                        else
                        {
                            duration = (end - start).ToSeconds();
                        }                        
                    }

                    // A duration of a quarter of Max in a 1000-pixel row gives 250 pixels.
                    double newWidth = end != null ? (((double)duration) * width) / HourInDay.Max.ToSeconds() : 1;

                    newWidth = newWidth < 1 ? 1 : newWidth;

                    return newWidth;

                }

                // No model, or a width that does not parse, gives 0.
                return 0;
            }
            catch (Exception)
            {
                // Any exception during the calculation is caught and also yields 0.
                return 0;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
