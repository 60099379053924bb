/*
 * Edits one DMRDNSSetting and uploads it to a device. The constructor wraps the setting's primary
 * and secondary addresses in IPAddressItemViewModel editors and applies its DNS mode. The Name,
 * DNSMode and address setters write each change straight back into that setting object. Manual
 * mode (0) enables both editors, and Validation checks their format and that they differ; auto
 * mode (1) disables them and skips the checks. Upload validates, sends the setting as a Set
 * transaction through a WELVINIASession built from the device's stored credentials, and reports
 * the outcome in a message box.
 */
using System.Collections.Generic;

using WELVINIA.App.Utilities;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities.Network;
using WELVINIA.Infrastructure.Validation;

using System;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.UnitSetting
{
    class DMRDNSSettingViewModel : WorkspaceViewModel
    {

        /// <summary>
        /// Created once per view model from DeviceFactory. Its UserName and Password are the
        /// credentials used on upload.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();
        private DMRDNSSetting dnssetting;
        private bool visibilityDNS;

        /// <summary>
        /// Model which contains the IP for Dns primary address
        /// </summary>
        private IPAddressItemViewModel dnsPrimaryModel;
        /// <summary>
        /// Model which contains the IP for Dns secondary address
        /// </summary>
        private IPAddressItemViewModel dnsSecondaryModel;


        /// <summary>
        /// When dnssetting is null nothing is bound, so the address getters later fall back to
        /// their default editors.
        /// </summary>
        public DMRDNSSettingViewModel(DMRDNSSetting dnssetting, bool visiblitiy)
        {
            if (dnssetting != null)
            {
                this.dnssetting = dnssetting;
                // Assigned to the field rather than the Name property, so the value is not written
                // back into the setting it came from.
                this.name = dnssetting.Name;

                // Binding the data
                this.dnsPrimaryModel = new IPAddressItemViewModel(Resources.DNSPrimaryAddress, dnssetting.PrimaryAddress, IPAddressMode.Edit);
                this.dnsSecondaryModel = new IPAddressItemViewModel(Resources.DNSSecondaryAddress, dnssetting.SecondaryAddress, IPAddressMode.Edit);

                // Set after both editors exist because the DNSMode setter enables or disables
                // them. With DNSMode 1, both editors start disabled.
                this.DNSMode = dnssetting.DNSMode;

            }

          

            this.VisibilityDNS = visiblitiy;
        }



        public bool VisibilityDNS
        {
            get { return visibilityDNS; }
            set
            {
                this.SetProperty(ref this.visibilityDNS, value, "VisibilityDNS");
            }
        }

        //Network Setting
        /// <summary>
        /// Get or set the DNS Primary Address
        /// </summary>

        public IPAddressItemViewModel DNSPrimaryModel
        {
            get
            {
                // Reached only when the constructor made no editor. It builds one in edit mode
                // with a fixed default address that is not linked to any setting.
                if (this.dnsPrimaryModel == null)
                {
                    dnsPrimaryModel = new IPAddressItemViewModel(Resources.DNSPrimaryAddress, new IPAddressBytes()
                    {
                        Byte1 = "192",
                        Byte2 = "168",
                        Byte3 = "1",
                        Byte4 = "1"
                    }, IPAddressMode.Edit);
                }

                return this.dnsPrimaryModel;
            }
            set
            {
                this.SetProperty(ref this.dnsPrimaryModel, value, "DNSPrimaryModel");
                // Writes the new editor's IPAddress into the setting's PrimaryAddress, so the
                // value uploaded comes from this editor.
                dnssetting.PrimaryAddress = this.dnsPrimaryModel.IPAddress;

            }
        }

        /// <summary>
        /// Get or set the DNS Secondary Address
        /// </summary>

        public IPAddressItemViewModel DNSSecondaryModel
        {
            get
            {
                // Same lazy default as DNSPrimaryModel, under the secondary-address label.
                if (this.dnsSecondaryModel == null)
                {
                    dnsSecondaryModel = new IPAddressItemViewModel(Resources.DNSSecondaryAddress, new IPAddressBytes()
                    {
                        Byte1 = "192",
                        Byte2 = "168",
                        Byte3 = "1",
                        Byte4 = "1"
                    }, IPAddressMode.Edit);
                }

                return this.dnsSecondaryModel;
            }
            set
            {
                this.SetProperty(ref this.dnsSecondaryModel, value, "DNSSecondaryModel");
                // Writes the new editor's IPAddress into the setting's SecondaryAddress.
                this.dnssetting.SecondaryAddress = this.dnsSecondaryModel.IPAddress;

            }
        }

        private string name;
        public string Name
        {
            get { return this.name; }
            set
            {
                SetProperty(ref this.name, value, "Name");
                // Also renames the underlying setting, so the uploaded setting carries the edited
                // name.
                this.dnssetting.Name = value;
            }
        }

        /// <summary>
        /// Select the one of two DNS modes: manual and auto
        /// </summary>
   

        private byte dnsMode;
        public byte DNSMode
        {
            get { return dnsMode; }
            set
            {
                SetProperty(ref this.dnsMode, value, "DNSMode");
                // Mode 0 enables both editors and any other value disables them; for example,
                // switching to 1 greys out both addresses. Reading the models here may create the
                // default editors.
                DNSPrimaryModel.Enable = dnsMode == 0 ? true : false;
                DNSSecondaryModel.Enable = dnsMode == 0 ? true : false;
                this.dnssetting.DNSMode = value;
            }
        }


        /// <summary>
        /// Returns a new dictionary on every read, mapping the byte stored in DNSMode to its
        /// localized label. Only 0 and 1 are offered.
        /// </summary>
        public Dictionary<byte, string> DNSModes
        {
            get
            {
                return new Dictionary<byte, string>()
                {
                    {  0, Resources.Manual },
                    {  1, Resources.Auto },          
                };
            }
        }



        #region Upload Button
        //Upload to unit config
        private ICommand uploadCommand;
        /// <summary>
        /// Button upload command
        /// </summary>
        public ICommand UploadCommand
        {
            get
            {
                if (this.uploadCommand == null)
                    this.uploadCommand = new DelegateCommand(param => this.OnUploadCommand());

                return this.uploadCommand;
            }
        }

        /// <summary>
        /// Action when click button upload
        /// </summary>
        private void OnUploadCommand()
        {
            // Any exception from validation, session setup or authentication ends in the generic
            // error dialog.
            try
            {
                if (Validation())
                {
                    // Uses the credentials stored on targetDevice at the moment the command runs.
                    var session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);

                    session.AddTransaction(CommandPairs.WELVINIA_EQU_DNS, Framework.Network.Domain.Constant.CommandAction.Set,
                                                    this.dnssetting);

                    var result = Result.NetworkError;
                    // Authenticate runs the session holding the single DNS Set transaction. Only
                    // Result.Successful shows a dialog here; any other result shows nothing.
                    result = Authentication.Authenticate(session);

                    if (result == Result.Successful)
                    {
                        CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);

                    }
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }
        #endregion

        /// <summary>
        /// Check the correct of DNS address
        /// </summary>
        /// <returns></returns>
        private bool Validation()
        {
            // Starts true, so auto mode, or any DNSMode other than 0, passes without checks.
            bool result = true;

            if (dnssetting.DNSMode == 0)
            {
                // Both addresses go through RemoveStartStrZero before their string forms are
                // checked.
                dnssetting.PrimaryAddress.RemoveStartStrZero();
                this.dnssetting.SecondaryAddress.RemoveStartStrZero();


                // CheckFormatAllowNull accepts an empty address. The secondary address is checked
                // only after the primary one passes.
                var primaryCheck = IPValidation.CheckFormatAllowNull(dnssetting.PrimaryAddress.ToString());

                if (primaryCheck.Code != Infrastructure.Enums.ErrorCode.NoError)
                {
                    result = false;
                }
                else
                {
                    var secondaryCheck = IPValidation.CheckFormatAllowNull(dnssetting.SecondaryAddress.ToString());
                    if (secondaryCheck.Code != Infrastructure.Enums.ErrorCode.NoError)
                    {
                        result = false;
                    }
                    else
                    {
                        // The duplicate check needs both addresses filled. For example, a valid
                        // primary with an empty secondary passes once both format checks succeed.
                        if (!string.IsNullOrEmpty(dnssetting.SecondaryAddress.ToString())
                            && !string.IsNullOrEmpty(dnssetting.PrimaryAddress.ToString()))
                        {

                            // Both addresses are built from their Bytes into System.Net.IPAddress
                            // values and compared by IsTheSameIPAddress. Any code other than
                            // NoError fails validation.
                            var duplicateCheck = IPValidation.IsTheSameIPAddress(new System.Net.IPAddress(dnssetting.PrimaryAddress.Bytes),
                                                                                new System.Net.IPAddress(dnssetting.SecondaryAddress.Bytes));
                            if (duplicateCheck.Code != Infrastructure.Enums.ErrorCode.NoError)
                            {
                                result = false;
                            }
                        }
                    }

                }
            }
            // Every failure shows the same IPAddressInvalid message, without saying which address
            // or check failed.
            if (!result)
            {
                CustomMessageBox.ShowDialogError(Infrastructure.Validation.ErrorStringFactory.GetErrorString(WELVINIA.Infrastructure.Enums.ErrorCode.IPAddressInvalid));
            }

            return result;
        }
    }
}
