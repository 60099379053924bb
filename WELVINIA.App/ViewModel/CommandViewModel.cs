/*
 * Pairs a display name with an ICommand, and optionally a parameter and icon, so a view can bind a
 * button or menu item to one object. GridCommandViewModel adds a column index for placing the
 * command in a grid.
 */
using System.Windows.Input;

namespace WELVINIA.App.ViewModel
{
    public class CommandViewModel : ViewModelBase
    {
        public CommandViewModel(string displayName, ICommand command)
        {
            DisplayName = displayName;
            Command = command;
        }

        /// <summary>
        /// Parameter and Icon are set only through this overload; the two-argument constructor
        /// leaves both null.
        /// </summary>
        public CommandViewModel(string displayName, ICommand command, object parameter, string Icon = null)
        {
            this.Icon = Icon;
            DisplayName = displayName;
            Command = command;
            Parameter = parameter;
        }

        public object Parameter { private set; get; }

        public ICommand Command { private set; get; }
    }

    public class GridCommandViewModel : CommandViewModel
    {

        public GridCommandViewModel(string displayName, ICommand command, int column)
            : base(displayName, command)
        {
            Column = column;
        }
        public int Column
        {
            get;
            set;
        }
    }
}
