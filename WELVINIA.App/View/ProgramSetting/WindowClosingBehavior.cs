/*
 * Lets XAML attach a command to a window so that it runs when the window starts closing. Setting
 * the attached Command value on a Window subscribes a static handler to the window's Closing
 * event, and clearing it unsubscribes the handler. Each time the event fires, the handler reads
 * the command back from the window. Targets that are not windows are ignored.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace WELVINIA.App.View.ProgramSetting
{
    /// <summary>
    /// Attached property that runs a command when its window is closing
    /// </summary>
    public static class WindowClosingBehavior
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
            "Command", typeof(ICommand), typeof(WindowClosingBehavior), new PropertyMetadata(null, OnCommandChanged));

        public static ICommand GetCommand(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(CommandProperty);
        }

        public static void SetCommand(DependencyObject obj, ICommand value)
        {
            obj.SetValue(CommandProperty, value);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            if (window == null)
            {
                return;
            }
            // Removing the handler first keeps it from being subscribed twice when one command
            // replaces another; removing a handler that was never added does nothing.
            window.Closing -= Window_Closing;
            if (e.NewValue != null)
            {
                window.Closing += Window_Closing;
            }
        }

        private static void Window_Closing(object sender, CancelEventArgs e)
        {
            ICommand command = GetCommand((DependencyObject)sender);
            // Null is passed as the parameter to both CanExecute and Execute, and the closing
            // itself is never cancelled here.
            if (command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
    }
}
