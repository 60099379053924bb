/*
 * Base for view models that expose a command list. Commands calls the abstract BuildCommands on
 * the first read and caches the result in the protected field. If the result is null, the next
 * read builds again.
 */
using WELVINIA.Infrastructure.MVVM;
using System.Collections.ObjectModel;

namespace WELVINIA.App.ViewModel
{
    public abstract class ViewModelWithCommandsBase : ViewModelBase
    {
        protected ObservableCollection<CommandViewModel> commands;

        protected abstract ObservableCollection<CommandViewModel> BuildCommands();

        public virtual ObservableCollection<CommandViewModel> Commands
        {
            get
            {
                if (commands == null)
                {
                    commands = BuildCommands();
                }
                return commands;
            }
        }
    }
}
