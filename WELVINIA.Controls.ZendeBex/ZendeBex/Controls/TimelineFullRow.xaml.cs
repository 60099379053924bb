/*
 * Code-behind that turns mouse input on the row's mouseTracker element into view-model commands.
 * The three ICommand dependency properties are bound in the constructor to same-named DataContext
 * properties, so the view model supplies the down, move and up commands. Each handler gives the
 * line control, the tracker's MousePosition and the scroll viewer to a converter, and executes the
 * command with the converter's result as its parameter. Double-clicks go instead to the line
 * control's ClickedBlockCommand through AddTimelineBlockConverter.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WELVINIA.Controls.ZendeBex.Converter;
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.Controls.ZendeBex.Controls
{
    /// <summary>
    /// Interaction logic for TimelineFullRow.xaml
    /// </summary>
    public partial class TimelineFullRow : UserControl
    {
        private static readonly DependencyProperty MouseDownCommandProperty = DependencyProperty.Register("MouseDownCommand", typeof(ICommand), typeof(TimelineFullRow));
        private static readonly DependencyProperty MouseMoveCommandProperty = DependencyProperty.Register("MouseMoveCommand", typeof(ICommand), typeof(TimelineFullRow));
        private static readonly DependencyProperty MouseUpCommandProperty = DependencyProperty.Register("MouseUpCommand", typeof(ICommand), typeof(TimelineFullRow));

        public TimelineFullRow()
        {
            this.InitializeComponent();
            // SetBinding with a path string binds against the DataContext, so these stay null, and
            // Execute does nothing, until a DataContext exposing them is set.
            SetBinding(MouseDownCommandProperty, "MouseDownCommand");
            SetBinding(MouseMoveCommandProperty, "MouseMoveCommand");
            SetBinding(MouseUpCommandProperty, "MouseUpCommand");
        }

        public ScrollViewer Viewer
        {
            get { return viewer; }
        }

        private void mouseTracker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on a block is handled by the block itself
            if (e.ClickCount == 2)
                Execute(lineControl.ClickedBlockCommand, new AddTimelineBlockConverter());
            else
                Execute((ICommand)GetValue(MouseDownCommandProperty), new PointToHourInDayConverter());
        }

        private void mouseTracker_MouseMove(object sender, MouseEventArgs e)
        {
            Execute((ICommand)GetValue(MouseMoveCommandProperty), new PointToHourInDayConverter());
        }

        private void mouseTracker_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Execute((ICommand)GetValue(MouseUpCommandProperty), new PointToHourInDayConverter());
        }

        /// <summary>
        /// Runs the command with the mouse position on the row, converted by the converter
        /// </summary>
        private void Execute(ICommand command, IMultiValueConverter converter)
        {
            // A null command is skipped before the converter runs, so no conversion happens
            // without a command.
            if (command != null)
                command.Execute(converter.Convert(new object[] { lineControl, mouseTracker.MousePosition, viewer }, typeof(object), null, CultureInfo.CurrentCulture));
        }
    }
}
