/*
 * Edits a unit's TCP port setting and sends it to the device. The Name and Port setters write each
 * value through to the DMRTCPSetting passed to the constructor, so upload always sends the object
 * being edited. On upload, the port is validated and the user must confirm. Then a session is
 * built with the device's stored credentials, a TCP/IP send transaction is queued, and the session
 * is run through Authenticate. After a confirmed attempt, CloseUnitSettingScreen is raised
 * whatever the result, and any exception shows a generic error dialog.
 */
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities.Network;
using WELVINIA.Infrastructure.Validation;
using System;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.UnitSetting
{
    class DMRTCPSettingViewModel : WorkspaceViewModel
    {
        #region Binding
        public event Action CloseUnitSettingScreen;

        /// <summary>
        /// Supplies the user name, password and device object used to open the upload session.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();
        private DMRTCPSetting tcpsetting;
        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetProperty(ref name, value, "Name");
                // Write-through to the setting object, which must already be assigned; the
                // constructor sets it before touching any property.
                tcpsetting.Name = value;
            }
        }

        private int port;

        public int Port
        {
            get
            {
                return port;
            }
            set
            {
                SetProperty(ref port, value, "Port");
                tcpsetting.Port = value;
            }
        }
        #endregion

        #region Command
        private ICommand uploadCommand;

        public ICommand UploadCommand
        {
            get
            {
                if (uploadCommand == null)
                {
                    uploadCommand = new DelegateCommand(param => OnUploadCommand());
                }
                return uploadCommand;
            }
        }

        private void OnUploadCommand()
        {
            try
            {
                // The second port check runs only if the first returns Success, and it receives a
                // one-element array holding 0.
                ErrorCode ret = IPValidation.IsValidPort(Port).Code;
                if (ret == ErrorCode.Success)
                {
                    int[] arr = { 0 };
                    ret = IPValidation.IsNotSpecialPort(Port, arr).Code;
                }
                if (ret == ErrorCode.Success)
                {
                    Result result;
                    // Answering No leaves the screen open and sends nothing.
                    WELVINIAMessageBoxResult isYes = CustomMessageBox.ShowDialogConfirm(Resources.ConfirmWaitForUnitNetworkInit, WELVINIAMessageBoxButton.YesNo);
                    if (isYes == WELVINIAMessageBoxResult.Yes)
                    {
                        result = Result.Fail;
                        WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                        session.AddTransaction(CommandPairs.WELVINIA_EQU_TCPIP, CommandAction.SEND, tcpsetting);

                        result = Utilities.Authentication.Authenticate(session);

                        if (result == Result.Success)
                        {
                            CustomMessageBox.ShowDialogInfo(Framework.Resources.Properties.Resources.MsgOperationSuccess);
                        }

                        // Raised after any confirmed upload, including one where Authenticate did
                        // not return Success; the failure case shows no message here.
                        if (CloseUnitSettingScreen != null)
                        {
                            CloseUnitSettingScreen();
                        }
                    }
                }
                else
                {
                    // Both port checks report the same IP_InvalidPortFormat message, so the user
                    // cannot tell which one failed.
                    CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.IP_InvalidPortFormat));
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        #endregion

        #region contructor
        public DMRTCPSettingViewModel(DMRTCPSetting tcpsetting)
        {
            this.tcpsetting = tcpsetting;
            // Must follow the field assignment, because the Port setter writes back into
            // tcpsetting and would throw on null.
            Port = this.tcpsetting.Port;
        }
        #endregion
    }
}
