/*
 * Backs a login dialog for a device. UserID and Password start empty. OK copies them onto the
 * Device passed to the constructor, sets authenticated to true and closes; Cancel closes without
 * touching the device. Both paths close through CloseAction, which the caller must assign before
 * either command runs. After the dialog closes, the caller reads authenticated to tell OK from
 * Cancel.
 */
using WELVINIA.Framework.Domain;
using WELVINIA.Infrastructure.MVVM;
using System;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel
{
    public class UnitAuthenticationViewModel : ViewModelBase
    {
        public UnitAuthenticationViewModel(Device device)
        {
            this.device = device;
            UserID = "";
            Password = "";

        }

        public string UserID { get; set; }
        public string Password { get; set; }

        public Action CloseAction { get; set; }

        /// <summary>
        /// Stays false unless OK passes Validate; Cancel never changes it.
        /// </summary>
        public bool authenticated { get; set; }

        private Device device;
        private ICommand okCommand;
        public ICommand OkCommand
        {
            get
            {
                if (this.okCommand == null)
                    this.okCommand = new DelegateCommand(param => CheckAuthentication());

                return this.okCommand;
            }
        }

        private ICommand cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                    this.cancelCommand = new DelegateCommand(param => this.OnClose());

                return this.cancelCommand;
            }
        }


        private void OnClose()
        {
            this.CloseAction();
        }

        private void CheckAuthentication()
        {
            if (this.Validate())
            {
                device.UserName = UserID;
                device.Password = Password;
                authenticated = true;
                OnClose();
            }
        }

        private bool Validate()
        {
            bool isValid = true;

           
            return isValid;
        }
    }
}
