using System.Collections.ObjectModel;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    /// <summary>
    /// Holds a list of commands as one bindable object (e.g. the commands of a grid).
    /// </summary>
    public class ObservableCommandWrapper : ViewModelBase
    {
        private ObservableCollection<CommandViewModel> commands;

        public ObservableCollection<CommandViewModel> Commands
        {
            get { return commands; }
            // Only replacing the whole collection raises Commands; adding or removing items
            // notifies through the collection itself.
            set { SetProperty(ref commands, value, "Commands"); }
        }
    }
}
