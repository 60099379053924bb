/*
 * Edits the IP address and TCP port used to reach the device. Both constructors copy the port and
 * address from a WELVINIANetworkSettingModel, which is either passed in or newly created. Save and
 * Test connection both run Validate first. Save writes the values to the device object and the
 * model, shows success and raises Close. Test tries a connection and reports success or a timeout.
 */
using WELVINIA.App.Model;
using WELVINIA.App.ViewModel.UnitSetting;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Validation;
using System.Windows.Input;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Resources.Properties;
using System;

namespace WELVINIA.App.ViewModel
{
    class NetworkSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Each view model gets its own device from the factory; Save sets IP and Port on this
        /// object.
        /// </summary>
        Device device = DeviceFactory.CreateDevice();
        #region Event
        /// <summary>
        /// Raised with null sender and null arguments, only after a save succeeds.
        /// </summary>
        public event EventHandler Close;
        #endregion

        #region Variable
        WELVINIANetworkSettingModel networksetting;
        #endregion

        #region Constructor
        public NetworkSettingViewModel(WELVINIANetworkSettingModel networksetting)
        {
            this.networksetting = networksetting;
            tcpPort = networksetting.TCPPort;
            IPAddress = new IPAddressItemViewModel(Resources.IPAddress, networksetting.IPAddress, WELVINIA.Infrastructure.IPAddressMode.Standard);
        }
        public override string Icon
        {
            get
            {
                return WELVINIA.App.Utilities.ApplicationIcon.GetApplicationIcon();
            }
        }
        private string screenTitle;
        public string ScreenTitle
        {
            set => SetProperty(ref screenTitle, value);
            get
            {
                if (string.IsNullOrEmpty(screenTitle))
                {
                    return string.Format(Resources.TitleNewSettingNetwork, device.Name);
                }
                return screenTitle;
            }
        }

        #endregion

        #region Functions

        public IPAddressItemViewModel IPAddress { get; set; }


        public NetworkSettingViewModel()
        {
            networksetting = new WELVINIANetworkSettingModel();
            tcpPort = networksetting.TCPPort;
            IPAddress = new IPAddressItemViewModel(Resources.IPAddress, networksetting.IPAddress, WELVINIA.Infrastructure.IPAddressMode.Standard);
        }

        /// <summary>
        /// The initializer runs before either constructor body, so the port copied from the model
        /// replaces this 0.
        /// </summary>
        private int tcpPort = 0;

        public int TCPPort
        {
            get { return tcpPort; }
            // The setter does not raise a change notification, so the view is not told about
            // changes made in code.
            set { tcpPort = value; }
        }

        private ICommand saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    saveCommand = new DelegateCommand(param => { onSaveCommand(); });
                }
                return saveCommand;
            }
        }

        private void onSaveCommand()
        {
            try
            {
                if (Validate())
                {
                    // The device and the model both receive the address text after Validate has
                    // removed leading zeros.
                    device.IP = IPAddress.IPAddress.ToString();
                    device.Port = TCPPort;

                    networksetting.onSaveCommand(IPAddress.IPAddress.ToString(), TCPPort);

                    CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                    if (this.Close != null)
                    {
                        this.Close(null, null);
                    }
                }
            }
            catch (Exception)
            {
                WELVINIA.Infrastructure.MessageBox.CustomMessageBox.ShowDialog(WELVINIA.Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }

        private ICommand testConnectionCommand;

        public ICommand TestConnectionCommand
        {
            get
            {
                if (testConnectionCommand == null)
                {
                    testConnectionCommand = new DelegateCommand(param => { onTestConnectionCommand(); });
                }
                return testConnectionCommand;
            }
        }

        private void onTestConnectionCommand()
        {
            try
            {
                if (Validate())
                {
                    // Connect returning false is reported as a network timeout. Exceptions go to
                    // HandleExceptionNetwork instead of the generic message.
                    if (networksetting.Connect(IPAddress.IPAddress.ToString(), TCPPort))
                    {
                        CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                    }
                    else
                    {
                        CustomMessageBox.ShowDialogError(WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeNetworkTimeout);
                    }
                }
            }
            catch (Exception exception)
            {
                HandleExceptionNetwork.HandleException(exception);
            }
        }

        private bool Validate()
        {
            bool result = true;
            // Leading zeros are removed before the format check, and only when an address object
            // exists.
            IPAddress.IPAddress?.RemoveStartStrZero();
            // The checks stop at the first failure, which shows exactly one message: address
            // format first, then port range, then port 0, which is rejected through the
            // special-port list even if the range check accepts it.
            if (IPAddress.IPAddress == null ||  IPValidation.Checkformat(IPAddress.IPAddress.ToString()).Code != Infrastructure.Enums.ErrorCode.Success)            
      {
                CustomMessageBox.ShowDialogError(WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeInvalidIPAddressNetworkSetting);
                result = false;
            }
            else if (IPValidation.IsValidPort(TCPPort).Code != Infrastructure.Enums.ErrorCode.Success)
            {
                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(Infrastructure.Enums.ErrorCode.TCPPort));
                result = false;
            }
            else if (IPValidation.IsNotSpecialPort(TCPPort, new int[] { 0 }).Code != Infrastructure.Enums.ErrorCode.Success)
            {
                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(Infrastructure.Enums.ErrorCode.TCPPort));
                result = false;
            }
            return result;
        }

        #endregion
    }

}
