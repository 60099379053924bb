/*
 * Lets the user edit an NTP server address and port for a device and upload them. Each setter
 * updates its own field through SetProperty, which also raises change notification. Each setter
 * then copies the value into the wrapped DMRNTPSetting, and that object is the one sent. On the
 * upload command, Validation checks the port first, then strips leading zeros from the server
 * address and checks it as an IP address or as a domain name. Only if every check passes does
 * OnUploadCommand build a session with one upload transaction and pass it to Authenticate.
 * Problems are shown in dialogs rather than returned, and any exception during upload shows a
 * generic failure message.
 */
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities.Network;
using WELVINIA.Infrastructure.Validation;
using System;
using System.Windows.Input;
using System.Net;
using System.Linq;
using WELVINIA.App.Utilities;

namespace WELVINIA.App.ViewModel.UnitSetting
{
    class DMRNTPSettingViewModel : WorkspaceViewModel
    {
        #region PrivateProperties
        /// <summary>
        /// Created when the view model is built; its UserName and Password are used for the upload
        /// session.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();
        /// <summary>
        /// The Name, Port and NTPServerAddress setters write into this object, so they need it to
        /// be non-null when they run.
        /// </summary>
        private DMRNTPSetting ntpsetting = null;
        private bool visibilityNTP = false;
        private string name;
        private int port = 0;
        private string ntpserveraddress;
        private ICommand uploadCommand;
        #endregion
        #region Constructors
        public DMRNTPSettingViewModel(DMRNTPSetting ntpsetting)
        {
            this.ntpsetting = ntpsetting;
            // Goes through the property, so it raises a notification and writes the same value
            // back into ntpsetting; ntpsetting is used here without a null check.
            this.NTPServerAddress = ntpsetting.NTPServerAddress;
            // Port is stored straight into the field, so no notification is raised for it. The
            // name field is not filled from the setting by either constructor.
            this.port = ntpsetting.Port;
        }

        public DMRNTPSettingViewModel(DMRNTPSetting ntpsetting, bool visibility)
        {
            // When ntpsetting is null, the setting stays null, the address stays null and the port
            // stays 0; only the visibility flag is set.
            if (ntpsetting != null)
            {
                this.ntpsetting = ntpsetting;
                this.NTPServerAddress = this.ntpsetting.NTPServerAddress;
                // Unlike the first constructor, this sets the port through the property, so it
                // notifies and writes back.
                this.Port = ntpsetting.Port;
            }
            this.VisibilityNTP = visibility;
        }

        #endregion
        #region PublicProperty
        /// <summary>
        /// The name to display in the header of the tab
        /// </summary>
        public override string DisplayName
        {
            get { return Resources.TabNameNTP; }
        }
        /// <summary>
        /// Takes visibility for NTP setting
        /// </summary>
        public bool VisibilityNTP
        {
            get
            {
                return this.visibilityNTP;
            }
            set
            {
                SetProperty(ref this.visibilityNTP, value, "VisibilityNTP");
            }
        }
        /// <summary>
        /// Takes the Name setting
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetProperty(ref this.name, value, "Name");
                // Updates the model after the field, so the sent setting always matches what the
                // view shows.
                this.ntpsetting.Name = value;
            }
        }
        /// <summary>
        /// Take the port  setting
        /// </summary>
        public int Port
        {
            set
            {
                SetProperty(ref this.port, value, "Port");
                this.ntpsetting.Port = value;
            }
            get
            {
                return this.port;
            }
        }
        /// <summary>
        /// Take the NTPServerAddress item
        /// </summary>
        public string NTPServerAddress
        {
            set
            {
                SetProperty(ref ntpserveraddress, value, "NTPServerAddress");
                this.ntpsetting.NTPServerAddress = value;
            }
            get
            {
                return this.ntpserveraddress;
            }
        }
        #endregion
        #region Command

        /// <summary>
        /// Takes Command to upload the NTP setting to the equipment
        /// </summary>
        public ICommand UploadCommand
        {
            get
            {
                if (this.uploadCommand == null)
                {
                    // Created once and then reused; the command parameter is ignored.
                    uploadCommand = new DelegateCommand((param) => OnUploadCommand());
                }
                return this.uploadCommand;
            }
        }
        #endregion
        #region PublicMethod
        /// <summary>
        /// Take validation for NTP settings
        /// </summary>
        #region Validation
        private bool Validation()
        {
            //Port validation
            ValidationResult portValidation;
            // The assignment inside the condition keeps the result so its ResultString can be
            // shown in the else branch. A port that fails IsValidPort never reaches the check
            // against 123.
            if ((portValidation = (IPValidation.IsValidPort(this.Port))).Code == ErrorCode.Success)
            {
                //NTPPort for equipment (port 123 is restricted)
                if ((portValidation = (IPValidation.IsNotSpecialPort(this.Port, new int[] { 123 }))).Code != ErrorCode.Success)
                {
                    // A port that passes IsValidPort but equals 123 is rejected here with the
                    // message from IsNotSpecialPort.
                    CustomMessageBox.ShowDialogError(portValidation.ResultString);
                    return false;
                }
            }
            else
            {
                CustomMessageBox.ShowDialogError(portValidation.ResultString); return false;
            }
            //NTPAddress validation
            if (!string.IsNullOrEmpty(this.NTPServerAddress))
            {
                // A null or empty address skips every address check and is accepted. Leading zeros
                // are removed before parsing. That rewrite goes through the property, so it stays
                // in ntpsetting even if a later check fails.
                RemoveStartStrZero();
                IPAddress ipAdress;

                //Chck whether the NTP address entered is ip address or doamin name
                if (IPAddress.TryParse(this.NTPServerAddress, out ipAdress))//Ip 
                {
                    //Check the IP address
                    if (IPValidation.Checkformat(ipAdress.ToString()).Code != ErrorCode.Success)
                    {
                        // Checkformat sees the canonical text produced by IPAddress.ToString, not
                        // the text the user typed.
                        CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.NTPServerAddressIsIncorrect));
                        return false;
                    }
                }
                else//Doamin name
                {
                    //Check the domain name 
                    if (IPValidation.IsValidDomainName(this.NTPServerAddress).Code != ErrorCode.Success)
                    {
                        // Any text that IPAddress.TryParse rejects is treated as a domain name, so
                        // a mistyped IP ends up here and gets the same NTPServerAddressIsIncorrect
                        // message.
                        CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.NTPServerAddressIsIncorrect));
                        return false;
                    }
                }

            }
            // Reached only when the port passes both checks and the address is empty, a valid IP
            // or a valid domain name.
            return true;
        }
        /// <summary>
        /// Remove the start "0" from IP address{leave atlist single "0"]Eg:05.0.0.0 to 5.0.0.0
        /// </summary>
        private void RemoveStartStrZero()
        {
            IPAddress inputAddress;
            bool isValueUpdated = false;
            // Does nothing unless the current text parses as an IP address.
            if (IPAddress.TryParse(this.NTPServerAddress, out inputAddress))
            {
                string[] strIPAddress = this.NTPServerAddress.Split('.');
                for (int item = 0; item < strIPAddress.Length; item++)
                {
                    // Only parts made up entirely of digits are trimmed, so parts containing other
                    // characters are left as they are.
                    if ((strIPAddress[item].All(char.IsDigit)))
                    {
                        // The loop stops at length 1, so "000" becomes "0" and "05" becomes "5".
                        while (strIPAddress[item].StartsWith("0") && strIPAddress[item].Length >= 2)
                        {
                            strIPAddress[item] = strIPAddress[item].Remove(0, 1);
                            isValueUpdated = true;
                        }
                    }
                }
                if (isValueUpdated)
                {
                    this.NTPServerAddress = string.Format("{0}.{1}.{2}.{3}", strIPAddress[0], strIPAddress[1], strIPAddress[2], strIPAddress[3]);
                }
            }
        }
        #endregion
        /// <summary>
        /// Take upload value to equipment
        /// </summary>
        private void OnUploadCommand()
        {
            try
            {
                // When Validation returns false it has already shown its own dialog, so nothing
                // more is shown here.
                if (Validation())
                {
                    // If Authenticate returns anything other than OK, this method shows no dialog.
                    Result result = Result.NG;
                    WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                    // The wrapped ntpsetting itself is the payload, carrying every value the
                    // setters wrote into it.
                    session.AddTransaction(CommandPairs.WELVINIA_EQU_NTP, Framework.Network.Domain.Constant.CommandAction.Upload, this.ntpsetting);
                    result = Utilities.Authentication.Authenticate(session);
                    if (result == Result.OK)
                    {
                        CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                    }
                }
            }
            catch (Exception)
            {
                // Covers exceptions from validation, session creation and authentication alike.
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }

        }
        #endregion
    }
}
