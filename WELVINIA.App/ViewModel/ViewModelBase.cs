/*
 * Base for view models that adds a display name and an icon path, each raising change
 * notifications through BindableBase.SetProperty. Both properties are virtual, so a subclass can
 * compute Icon instead of storing it.
 */
using WELVINIA.Infrastructure.MVVM;
using System.Windows.Input;
using WELVINIA.Infrastructure;

namespace WELVINIA.App.ViewModel { 
    public abstract class ViewModelBase : BindableBase
    {
        #region field
        private string displayName;
        private string icon;
        #endregion field
        #region Property
        public virtual string DisplayName
        {
            get { return displayName; }
            set
            {
                SetProperty(ref displayName, value);
            }
        }
        public virtual string Icon
        {
            get { return icon; }
            set
            {
                SetProperty(ref icon, value);
            }
        }
        #endregion Property

        // ReSharper disable once MemberCanBeMadeStatic.Local
        protected ICommand FakeCommand
        {
            // Every read builds a new command whose action does nothing, so a binding can execute
            // it without any effect.
            get
            {
                return new DelegateCommand(u =>
                {
                    
                });
            }
        }
    }
}
