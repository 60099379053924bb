/*
 * Lets the user edit the equipment's network settings and upload them: IP address, default
 * gateway, subnet mask, DHCP on/off, speed and duplex, and name. The constructor keeps the given
 * setting as the live object that the setters and the three IPAddressItemViewModel children work
 * on. It also stores a copy in backupSetting that keeps the addresses as they were at
 * construction. An upload goes in this order: Validation (which does its checks only while DHCP is
 * off), a confirmation dialog, then a session whose payload UploadSettingData builds. When DHCP is
 * on, that payload uses the backup addresses instead of the live ones. After a confirmed upload
 * attempt, CloseUnitSettingScreen is raised.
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
using System.Collections.Generic;
using System.Net;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.UnitSetting
{
    class WELVINIAEquipmentDownloadSettingViewModel : WorkspaceViewModel
    {
        #region Event Action 
        /// <summary>
        /// Raised only after the user confirms and the upload attempt returns, whatever its result.
        /// It is not raised on cancel, on failed validation, or when an exception is thrown first.
        /// </summary>
        public event Action CloseUnitSettingScreen;
        #endregion
        #region Constructors

        public WELVINIAEquipmentDownloadSettingViewModel(WELVINIAEquipmentDownloadSetting downloadsetting)
        {
            Downloadsetting = downloadsetting;
            // The copy builds new IPAddressBytes objects from each address's string form, so it is
            // separate from the live address objects. MACAddress is not copied.
            backupSetting = new WELVINIAEquipmentDownloadSetting
            {
                DefaultCommunicationSpeed = downloadsetting.DefaultCommunicationSpeed,
                DefaultGateway = new IPAddressBytes(downloadsetting.DefaultGateway.ToString()),
                DHCPSetting = downloadsetting.DHCPSetting,
                Id = downloadsetting.Id,
                IPAddress = new IPAddressBytes(downloadsetting.IPAddress.ToString()),
                Name = downloadsetting.Name,
                SubnetMask = new IPAddressBytes(downloadsetting.SubnetMask.ToString())
            };
            // The children are given the live setting's address objects; Validation and
            // UploadSettingData later read those addresses back from Downloadsetting.
            this.ipaddressmodel = new IPAddressItemViewModel(Resources.IPAddress, this.Downloadsetting.IPAddress, IPAddressMode.Normal);
            this.defaultgatewaymodel = new IPAddressItemViewModel(Resources.DefaultGatewayAddress, this.Downloadsetting.DefaultGateway, IPAddressMode.Normal);
            this.subnetAddressModel = new IPAddressItemViewModel(Resources.SubnetAddress, this.Downloadsetting.SubnetMask, IPAddressMode.Subnet);
            // A missing MAC address is shown as an empty string instead of null.
            if (downloadsetting.MACAddress != null)
            {
                macAddress = downloadsetting.MACAddress.ToString();
            }
            else
            {
                macAddress = "";
            }
            // Set through the property so the three address items start enabled or disabled to
            // match the DHCP value. The name, by contrast, goes straight into its field.
            this.DHCPSetting = this.Downloadsetting.DHCPSetting;
            this.name = this.Downloadsetting.Name;
        }
        #endregion
        /// <summary>
        /// Supplies the credentials and device for the upload session.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();

        #region Properties
        /// <summary>
        /// Takse list of DHCPSettings
        /// </summary>
        public Dictionary<byte, string> DHCPSettings
        {
            set
            {
                SetProperty(ref this.dhcpSettings, value, "DHCPSettings");
            }
            get
            {
                // Built lazily the first time it is read: key 0 is OFF and key 1 is ON, matching
                // the DHCP byte in the model.
                if (this.dhcpSettings == null)
                {
                    this.dhcpSettings = new Dictionary<byte, string>();
                    this.dhcpSettings.Add(0, Resources.OFF);
                    this.dhcpSettings.Add(1, Resources.ON);
                }
                return this.dhcpSettings;

            }
        }
        /// <summary>
        /// Takes the DHCP setting 
        /// </summary>
        public byte DHCPSetting
        {
            set
            {
                SetProperty(ref this.dhcpSetting, value, "DHCPSetting");
                this.Downloadsetting.DHCPSetting = value;
                // Only the value 1 (ON) disables manual address entry; every other value enables
                // all three items.
                this.IPAddressModel.Enable = value == 1 ? false : true;
                this.DefaultGatewayModel.Enable = value == 1 ? false : true;
                this.SubnetAddressModel.Enable = value == 1 ? false : true;
            }
            get
            {
                // A stored 0 is treated as "not yet read" and is refreshed from the model. For
                // example, if the field holds 0 and the model holds 1, the getter returns 1 and
                // stores it.
                if (this.dhcpSetting == 0)
                {
                    dhcpSetting = this.Downloadsetting.DHCPSetting;
                }
                return this.dhcpSetting;
            }
        }
        public bool IsEnable
        {
            set
            {
                SetProperty(ref this.isEnable, value, "IsEnable");
            }
            get
            {
                return this.isEnable;
            }
        }
        /// <summary>
        ///Take the MAC address 
        /// </summary>
        public string MacAddress
        {
            get
            {
                return macAddress;
            }
            set
            {
                SetProperty(ref this.macAddress, value, "MacAddress");
            }
        }
        /// <summary>
        /// Takes the WELVINIADownloadSetting data
        /// </summary>
        public WELVINIAEquipmentUploadSetting UploadSettingData
        {
            get
            {
                if (this.Downloadsetting != null && this.backupSetting != null)
                {
                    // A new payload is built on each read. With DHCP 0 it uses the live IP and
                    // subnet, and the live gateway unless the gateway's text is empty, in which
                    // case the backup gateway is used. With any other DHCP value, all three
                    // addresses come from the backup.
                    WELVINIAEquipmentUploadSetting downloadSetting = new WELVINIAEquipmentUploadSetting
                    {
                        DefaultCommunicationSpeed = this.Downloadsetting.DefaultCommunicationSpeed,
                        DefaultGateway = this.Downloadsetting.DHCPSetting == 0 ? this.Downloadsetting.DefaultGateway.ToString() != "" ? this.Downloadsetting.DefaultGateway : this.backupSetting.DefaultGateway : this.backupSetting.DefaultGateway,
                        DHCPSetting = this.Downloadsetting.DHCPSetting,
                        Id = this.Downloadsetting.Id,
                        IPAddress = this.Downloadsetting.DHCPSetting == 0 ? this.Downloadsetting.IPAddress : this.backupSetting.IPAddress,
                        Name = this.Downloadsetting.Name,
                        SubnetMask = this.Downloadsetting.DHCPSetting == 0 ? this.Downloadsetting.SubnetMask : this.backupSetting.SubnetMask
                    };
                    return downloadSetting;
                }
                // Reached only if either object is null; an empty upload setting is returned then.
                return new WELVINIAEquipmentUploadSetting();
            }
        }
        /// <summary>
        /// Take the Name
        /// </summary>
        public string Name
        {
            set
            {
                SetProperty(ref this.name, value, "Name");
                // Written into the live setting, which UploadSettingData reads for the payload's
                // Name.
                this.Downloadsetting.Name = value;
            }
            get
            {
                return this.name;
            }
        }
        /// <summary>
        /// Private holder of the live setting that every write-through setter changes.
        /// </summary>
        private WELVINIAEquipmentDownloadSetting Downloadsetting
        {
            set
            {
                SetProperty(ref this.downloadsetting, value, "Downloadsetting");
            }
            get { return this.downloadsetting; }
        }
        /// <summary>
        /// Takes the whole data of IP address Item
        /// </summary>
        public IPAddressItemViewModel IPAddressModel
        {
            get
            {
                if (this.ipaddressmodel == null)
                {
                    // The constructor always fills this field, so this default applies only if the
                    // field is null at the time of reading.
                    this.ipaddressmodel = new IPAddressItemViewModel(Resources.IPAddress, new IPAddressBytes() { Byte1 = "192", Byte2 = "168", Byte3 = "1", Byte4 = "1" }, IPAddressMode.Normal);
                }
                return this.ipaddressmodel;
            }
            set
            {
                SetProperty(ref this.ipaddressmodel, value, "IPAddressModel");
                // Replacing the item also points the live setting at the new item's address
                // object.
                this.Downloadsetting.IPAddress = this.ipaddressmodel.IPAddress;
            }
        }
        /// <summary>
        /// Takes the whole data of default gateway Item
        /// </summary>
        public IPAddressItemViewModel DefaultGatewayModel
        {
            get
            {
                if (this.defaultgatewaymodel == null)
                {
                    this.defaultgatewaymodel = new IPAddressItemViewModel(Resources.DefaultGatewayAddress, new IPAddressBytes() { Byte1 = "192", Byte2 = "168", Byte3 = "1", Byte4 = "1" }, IPAddressMode.Normal);
                }
                return this.defaultgatewaymodel;
            }
            set
            {
                SetProperty(ref this.defaultgatewaymodel, value, "DefaultGatewayModel");
                // Same write-through as IPAddressModel, for the gateway.
                this.Downloadsetting.DefaultGateway = this.defaultgatewaymodel.IPAddress;
            }
        }
        /// <summary>
        /// Takes the whole data of Subnet address item
        /// </summary>
        public IPAddressItemViewModel SubnetAddressModel
        {
            get
            {
                if (this.subnetAddressModel == null)
                {
                    this.subnetAddressModel = new IPAddressItemViewModel(Resources.SubnetAddress, new IPAddressBytes() { Byte1 = "255", Byte2 = "255", Byte3 = "255", Byte4 = "0" }, IPAddressMode.Subnet);
                }
                return this.subnetAddressModel;
            }
            set
            {
                SetProperty(ref subnetAddressModel, value, "SubnetAddressModel");
                // Same write-through, for the subnet mask.
                this.Downloadsetting.SubnetMask = subnetAddressModel.IPAddress;
            }
        }
        /// <summary>
        /// Takse list of SpeedAndDuplexs
        /// </summary>
        public Dictionary<byte, string> SpeedAndDuplexs
        {
            get
            {
                // A new dictionary is built on each read. Keys 0 to 4 are the byte values stored
                // in DefaultCommunicationSpeed.
                return new Dictionary<byte, string>
                {
                    {0,Resources.Auto },
                    {1,Resources.FULL_100M},
                    {2,Resources.HALF_100M},
                    {3,Resources.FULL_10M},
                    {4,Resources.HALF_10M}
                };
            }
        }
        /// <summary>
        /// Take the Speed & Duplex 
        /// </summary>
        public byte SpeedAndDuplex
        {
            set
            {
                SetProperty(ref speedAndDuplex, value, "SpeedAndDuplex");
                // Written into the live setting, which becomes the payload's
                // DefaultCommunicationSpeed.
                this.Downloadsetting.DefaultCommunicationSpeed = value;
            }
            get
            {
                // As with DHCPSetting, a stored 0 (Auto) is refreshed from the model on each read.
                if (speedAndDuplex == 0)
                {
                    speedAndDuplex = this.Downloadsetting.DefaultCommunicationSpeed;
                }
                return speedAndDuplex;
            }
        }
        #endregion
        #region Command

        /// <summary>
        /// Takes Command to upload the setting to the equipment
        /// </summary>
        public ICommand UploadCommand
        {
            get
            {
                if (this.uploadCommand == null)
                {
                    uploadCommand = new DelegateCommand((param) => OnUploadCommand());
                }
                return this.uploadCommand;
            }
        }
        #endregion
        #region PublicMethod
        /// <summary>
        /// Take upload value to equipment
        /// </summary>
        private void OnUploadCommand()
        {
            try
            {
                if (Validation())
                {
                    // Any answer other than OK ends the method with no upload and no close event.
                    WELVINIAMessageBoxResult resultMessageBox = CustomMessageBox.ShowDialogConfirm(Resources.ConfirmUpdateEquipInfo, WELVINIAMessageBoxButton.OKCancelLED);
                    if (resultMessageBox == WELVINIAMessageBoxResult.OK)
                    {
                        Result result = Result.NG;
                        WELVINIASession session = new WELVINIASession(this.targetDevice.UserName, this.targetDevice.Password, this.targetDevice);
                        // UploadSettingData is read at this point, so the payload reflects the
                        // DHCP choice made at the moment of upload.
                        session.AddTransaction(CommandPairs.WELVINIA_EQU_SET, Framework.Network.Domain.Constant.CommandAction.Upload, this.UploadSettingData);
                        result = Utilities.Authentication.Authenticate(session);
                        if (result == Result.OK)
                        {
                            CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                        }
                        // Runs after a confirmed upload whether or not the result was OK; a non-OK
                        // result shows no message here.
                        if (CloseUnitSettingScreen != null)
                        {
                            CloseUnitSettingScreen();
                        }
                    }
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }

        }
        private bool Validation()
        {
            bool isValid = true;
            // With DHCP on, none of the checks run, and the method returns true without a dialog.
            if (this.Downloadsetting.DHCPSetting == 0)
            {
                // The live address objects are changed in place, so the leading zeros stay removed
                // even if validation then fails.
                this.Downloadsetting.IPAddress.RemoveStartStrZero();
                this.Downloadsetting.SubnetMask.RemoveStartStrZero();
                this.Downloadsetting.DefaultGateway.RemoveStartStrZero();
                // This chain stops at its first failure: the IP format first, then the gateway
                // (which may be empty), then the subnet, then the IP's host part under that mask.
                if (IPValidation.Checkformat(this.Downloadsetting.IPAddress.ToString()).Code != ErrorCode.Success)
                {
                    isValid = false;
                }
                else if (IPValidation.CheckFormatAllowNull(this.Downloadsetting.DefaultGateway.ToString()).Code != ErrorCode.Success)
                {
                    isValid = false;
                }
                else if (IPValidation.IsValidSubnet(this.Downloadsetting.SubnetMask.ToString()).Code != ErrorCode.Success)
                {
                    isValid = false;
                }
                else if (IPValidation.CheckHostPart(this.Downloadsetting.IPAddress.ToString(), this.Downloadsetting.SubnetMask.ToString()).Code != ErrorCode.Success)
                {
                    isValid = false;
                }
                // The gateway checks run even if the chain above has already failed; every failure
                // leads to the same single message.
                if (!string.IsNullOrEmpty(this.Downloadsetting.DefaultGateway.ToString()))
                {
                    // Each address's Bytes are turned into System.Net.IPAddress values for the
                    // subnet comparison.
                    if (IPValidation.IsInSameSubnet(new IPAddress(Downloadsetting.IPAddress.Bytes), new IPAddress(Downloadsetting.DefaultGateway.Bytes), new IPAddress(Downloadsetting.SubnetMask.Bytes)).Code != ErrorCode.Success)
                    {
                        isValid = false;
                    }
                    else if (IPValidation.GetNetworkAddress(new IPAddress(Downloadsetting.IPAddress.Bytes), new IPAddress(Downloadsetting.SubnetMask.Bytes)).ToString() != IPValidation.GetNetworkAddress(new IPAddress(Downloadsetting.DefaultGateway.Bytes), new IPAddress(Downloadsetting.SubnetMask.Bytes)).ToString())
                    {
                        isValid = false;
                    }
                    else if (IPValidation.IsTheSameIPAddress(new IPAddress(Downloadsetting.IPAddress.Bytes), new IPAddress(Downloadsetting.DefaultGateway.Bytes)).Code != ErrorCode.Success)
                    {
                        isValid = false;
                    }
                    else if (IPValidation.CheckHostPart(this.Downloadsetting.DefaultGateway.ToString(), this.Downloadsetting.SubnetMask.ToString()).Code != ErrorCode.Success)
                    {
                        isValid = false;
                    }
                }
            }
            if (!isValid)
            {
                // One generic IncorrectFormatIP message covers every failed check, so the user is
                // not told which field is wrong.
                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.IncorrectFormatIP));
            }
            return isValid;
        }
        #endregion

        /// <summary>
        /// Holds the addresses as they were at construction; the payload uses them when DHCP is on
        /// or the gateway is left blank.
        /// </summary>
        private WELVINIAEquipmentDownloadSetting backupSetting = null;
        private Dictionary<byte, string> dhcpSettings = null;
        /// <summary>
        /// A value of 0 here is read by the getter as "not yet loaded".
        /// </summary>
        private byte dhcpSetting;
        private bool isEnable;
        private string macAddress;
        private string name;
        private WELVINIAEquipmentDownloadSetting downloadsetting;
        private IPAddressItemViewModel ipaddressmodel, defaultgatewaymodel, subnetAddressModel;
        /// <summary>
        /// A value of 0 here is read by the getter as "not yet loaded" and refreshed from the
        /// model.
        /// </summary>
        private byte speedAndDuplex = 0;
        private ICommand uploadCommand;

    }
}
