using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using WELVINIA.Controls.ZendeBex.Converter;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;

namespace WELVINIA.Controls.WELVINIASchedule.Control
{
    /// <summary>
    /// Calendar of one month of the yearly schedule. Its DataContext is the month's view model:
    /// it shows StartDate to EndDate, is enabled by Enable, colours each day with the Color of the
    /// entry of Schedules for that date, runs SelectionCommand with its SelectedDates when a selection
    /// of days ends, and runs ChooseDayCommand (UnChooseDayCommand with Ctrl) with a
    /// SelectedDatesByDayOfWeekParameter when a day-of-week title is clicked.
    /// </summary>
    public class ScheduleCalendar : System.Windows.Controls.Calendar
    {
        /// <summary>
        /// These commands have no CLR wrappers. They are only bound from the DataContext in the
        /// constructor and read with GetValue.
        /// </summary>
        private static readonly DependencyProperty SelectionCommandProperty = DependencyProperty.Register("SelectionCommand", typeof(ICommand), typeof(ScheduleCalendar));
        private static readonly DependencyProperty ChooseDayCommandProperty = DependencyProperty.Register("ChooseDayCommand", typeof(ICommand), typeof(ScheduleCalendar));
        private static readonly DependencyProperty UnChooseDayCommandProperty = DependencyProperty.Register("UnChooseDayCommand", typeof(ICommand), typeof(ScheduleCalendar));

        /// <summary>
        /// The last mouse press was on a day
        /// </summary>
        private bool isDayPressed;

        public ScheduleCalendar()
        {
            // Several separate ranges can be selected, so the SelectedDates given to the commands
            // may hold days that are not contiguous.
            SelectionMode = CalendarSelectionMode.MultipleRange;
            SetBinding(DisplayDateStartProperty, "StartDate");
            SetBinding(DisplayDateEndProperty, "EndDate");
            SetBinding(IsEnabledProperty, "Enable");
            SetBinding(SelectionCommandProperty, "SelectionCommand");
            SetBinding(ChooseDayCommandProperty, "ChooseDayCommand");
            SetBinding(UnChooseDayCommandProperty, "UnChooseDayCommand");

            // A day button's DataContext is its date; the colour is found again whenever the view model raises Schedules
            MultiBinding color = new MultiBinding { Converter = new ScheduleColorConverter() };
            // A binding without a path takes the day button's own DataContext, which is its date.
            color.Bindings.Add(new Binding());
            // Ancestor level 1 is the nearest ScheduleCalendar, which is this control.
            color.Bindings.Add(new Binding("DataContext.Schedules") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(ScheduleCalendar), 1) });
            // A trigger setter outranks the style setter, so a selected day loses its schedule
            // colour while it stays selected.
            Trigger selected = new Trigger { Property = CalendarDayButton.IsSelectedProperty, Value = true };
            selected.Setters.Add(new Setter(BackgroundProperty, Brushes.Transparent));
            Style dayStyle = new Style(typeof(CalendarDayButton));
            dayStyle.Setters.Add(new Setter(BackgroundProperty, color));
            dayStyle.Triggers.Add(selected);
            CalendarDayButtonStyle = dayStyle;

            // The preview event arrives before the day buttons and the month grid handle the
            // press.
            PreviewMouseLeftButtonDown += ScheduleCalendar_PreviewMouseLeftButtonDown;
            // Registered with handledEventsToo, so the release is seen even after a day button has
            // marked it handled.
            AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(ScheduleCalendar_MouseLeftButtonUp), true);
        }

        private void ScheduleCalendar_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A source that is not a FrameworkElement gives null. The walk then ends at once and
            // no day counts as pressed.
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            DependencyObject parent = element;
            while (parent != null && !(parent is CalendarDayButton))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            isDayPressed = parent != null;

            // The day-of-week titles are row 0 of the month grid of the calendar's template
            Grid monthView = element != null ? VisualTreeHelper.GetParent(element) as Grid : null;
            // Relies on the calendar template naming its month grid PART_MonthView.
            if (monthView != null && monthView.Name == "PART_MonthView" && Grid.GetRow(element) == 0)
            {
                // Only Ctrl alone selects the unchoose command. Ctrl with another modifier runs
                // the choose command.
                ICommand command = (ICommand)GetValue(Keyboard.Modifiers == ModifierKeys.Control ? UnChooseDayCommandProperty : ChooseDayCommandProperty);
                if (command != null)
                {
                    // The column counts from FirstDayOfWeek: with Monday first, column 6 gives (1
                    // + 6) % 7 = 0, Sunday. The calendar's own collection is passed, so the
                    // command works on the live selection.
                    command.Execute(new SelectedDatesByDayOfWeekParameter
                    {
                        DayOfWeek = (DayOfWeek)(((int)FirstDayOfWeek + Grid.GetColumn(element)) % 7),
                        SelectedDates = SelectedDates
                    });
                }
            }
        }

        private void ScheduleCalendar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ICommand command = (ICommand)GetValue(SelectionCommandProperty);
            // Runs only when the press began on a day. A release after pressing a title or
            // anywhere else does nothing here.
            if (isDayPressed && command != null && SelectedDates.Count > 0)
            {
                // Cleared before running so the same press is not reported twice.
                isDayPressed = false;
                // The calendar keeps the mouse captured after a selection
                Mouse.Capture(null);
                command.Execute(SelectedDates);
            }
        }

        /// <summary>
        /// Brush of a day: values are the date and the schedules of the month
        /// </summary>
        private class ScheduleColorConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // While the bindings resolve, values[1] may not be a list yet, and then no colour
                // is given.
                IEnumerable<WELVINIAScheduleModel> schedules = values[1] as IEnumerable<WELVINIAScheduleModel>;
                if (values[0] is DateTime && schedules != null)
                {
                    // Dates must match exactly, time of day included. With several entries for one
                    // day, the first wins.
                    WELVINIAScheduleModel schedule = schedules.FirstOrDefault(p => p.Date == (DateTime)values[0]);
                    if (schedule != null)
                        return new HexaStringToColorConverter().Convert(schedule.Color, targetType, parameter, culture);
                }
                // Lets the button keep its default background.
                return DependencyProperty.UnsetValue;
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // One-way only.
                throw new NotSupportedException();
            }
        }
    }
}
