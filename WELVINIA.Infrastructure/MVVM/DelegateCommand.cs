/*
 * Wraps an action and an optional predicate as an ICommand for binding; whether it can run is
 * re-checked whenever WPF's CommandManager suggests a requery.
 */
using System;
using System.Windows.Input;

namespace WELVINIA.Infrastructure.MVVM
{
    /// <summary>
    /// A command that calls delegates. CanExecute is requeried by the CommandManager.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Forwards to RequerySuggested, so bound controls re-check CanExecute after input and
            // focus changes; there is no method to raise this event directly.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate means the command can always run.
            return this.canExecute == null || this.canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            // Runs without consulting CanExecute; bound controls check it before calling.
            this.execute(parameter);
        }
    }
}
