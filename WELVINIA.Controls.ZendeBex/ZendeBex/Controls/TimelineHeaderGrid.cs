/*
 * Draws the hour-and-minute labels across the top of the timeline on a Canvas. Duration gives the
 * minutes per column. Each change to Duration or StartTime, from code or from a binding, runs
 * UpdateHeader, which sets the canvas width to columns times Utilities.SlotWidth and replaces
 * every TextBlock child with a fresh set of labels. Labels are offset by
 * StartTimeTimelineRow.StartTimes when it is set; the StartTime value itself only triggers the
 * redraw.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.Controls.ZendeBex.Controls
{
    public class TimelineHeaderGrid : Canvas
    {
        /// <summary>
        /// Defaults to 59 minutes and binds two-way unless a binding says otherwise.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register
            (
                "Duration",
                typeof(int),
                typeof(TimelineHeaderGrid),
                new FrameworkPropertyMetadata(59, OnDurationChanged) { BindsTwoWayByDefault = true }
            );

        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register
           (
               "StartTime",
               typeof(HourInDay),
               typeof(TimelineHeaderGrid),
               new FrameworkPropertyMetadata(new HourInDay(), OnStartTimeChanged) { BindsTwoWayByDefault = true }
           );


        public TimelineHeaderGrid()
        {
            this.Height = Utilities.RowHeight;
        }

        public int Duration
        {
            get { return (int)GetValue(DurationProperty); }
            set
            {
                SetValue(DurationProperty, value);
                UpdateHeader();
            }
        }

        public HourInDay StartTime
        {
            get { return (HourInDay)GetValue(StartTimeProperty); }
            set
            {
                SetValue(StartTimeProperty, value);
                UpdateHeader();
            }
        }

        /// <summary>
        /// The callbacks send binding-driven changes through the CLR setters so UpdateHeader also
        /// runs for them; the setter's SetValue with the same value raises no further callback.
        /// </summary>
        public static void OnDurationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as TimelineHeaderGrid).Duration = (int)e.NewValue;
        }

        public static void OnStartTimeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as TimelineHeaderGrid).StartTime = (HourInDay)e.NewValue;
        }


        /// <summary>
        /// Update timeline header
        /// </summary>
        private void UpdateHeader()
        {
            int slotWidth = Utilities.SlotWidth;
            int duration = Duration;

            // A zero Duration would divide by zero in the column count, so the header is left as
            // it is.
            if (duration == 0)
            {
                return;
            }

            // Integer division: Duration 60 gives 24 columns, and the default 59 also gives 24
            // because 1440 / 59 truncates.
            int totalColumns = 24 * 60 / duration;
            Width = totalColumns * slotWidth;


            // Only TextBlock children are removed, and other children stay; i steps back after
            // each removal because the next child shifts into the freed index.
            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] is System.Windows.Controls.TextBlock)
                {
                    Children.Remove(Children[i]);
                    i--;
                }
            }

            double location = 0;

            // The loop runs totalColumns + 1 times, so the last label sits at x = Width, on the
            // right edge.
            for (int i = 0; i <= totalColumns; i++)
            {
                location = i * slotWidth;

                // Timeline header value
                TextBlock text = new TextBlock();

                if (StartTimeTimelineRow.StartTimes != null)
                {
                    // The offset wraps with a modulo by HourInDay.Max in minutes. With StartTimes
                    // at 06:00 and Duration 60, label 20 is 20 * 60 + 360 = 1560 minutes, which
                    // reads 02:00 when Max is 1440 minutes.
                    text.Text = HourInDay.Min.AddMinutes( ((i * Duration) + StartTimeTimelineRow.StartTimes.ToMinutes()) % HourInDay.Max.ToMinutes() ).ToHourMinuteString();
                }
                else
                {
                    text.Text = HourInDay.Min.AddMinutes(i * Duration).ToHourMinuteString();
                }

                Canvas.SetLeft(text, location);
                Canvas.SetTop(text, 0);
                Children.Add(text);
            }
        }

        private Polygon CreateDefaultPolygon(int x1)
        {
            Polygon polygon = new Polygon()
            {
                Stroke = Brushes.Black,
                Fill = Brushes.Red,
                StrokeThickness = 0,
                Opacity = 0.5,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Points = new PointCollection()
                {
                     new Point(0,x1),
                     new Point(x1,0),
                     new Point(x1,x1)
                }
            };
            return polygon;
        }

        private Line CreateDefaultLine(int x1, int x2)
        {
            Line line = new Line();
            line.Stroke = Brushes.Red;
            line.X1 = x1;
            line.X2 = x2;
            line.Y1 = 0;
            line.Y2 = this.Height;
            line.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            line.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            line.StrokeThickness = 1;
            return line;

        }
    }
}
