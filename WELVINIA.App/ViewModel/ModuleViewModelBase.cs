/*
 * Adds nothing to ViewModelBase; module view models can derive from it.
 */
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.App.ViewModel
{
    public class ModuleViewModelBase : ViewModelBase
    {
        public ModuleViewModelBase()
        {           
        }

    }
}
