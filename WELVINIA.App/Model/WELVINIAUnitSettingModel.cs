/*
 * Downloads equipment settings from a device over an authenticated session and exposes them as
 * properties. DownloadSetting chooses a command set by the concrete device type and queues
 * transactions in a fixed order. On success it reads each transaction's output back by position
 * into the matching field. UploadSettingData builds an upload object from the downloaded equipment
 * setting. Uploading throws NotSupportedException and onSaveCommand does nothing.
 */
using System;
using System.Linq;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Client;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Infrastructure.Configuration;
using WELVINIA.Framework.Domain;
using WELVINIA.Infrastructure.Utilities.Network;

namespace WELVINIA.App.Model
{
    class WELVINIAUnitSettingModel : IDMRNetwork
    {
        /// <summary>
        /// Each setting field stays null until a successful download fills it; DNS and NTP are
        /// filled only for PT330 and PT340, and the unit address only for DP320.
        /// </summary>
        WELVINIAEquipmentDownloadSetting downloadsetting;

        WELVINIAUserInfoSetting usersetting;

        DMRNTPSetting ntpsetting;

        DMRDNSSetting dnssetting;

        DMRTCPSetting tcpsetting;

        WELVINIAVersionInfoSetting versionInfo;

        WELVINIAUnitAddressSetting unitaddresssetting;

        /// <summary>
        /// targetDevice supplies the user name and password for the session; tempDevice, made from
        /// it in the constructor, chooses the command set and is passed to the session.
        /// </summary>
        Device targetDevice = DeviceFactory.CreateDevice();

        Device tempDevice;

        private static IDMRConfiguration configuration = new WELVINIAConfiguration();

        public WELVINIAUnitSettingModel()
        {
            
            tempDevice = DeviceFactory.CreateDevice(this.targetDevice);
        }

        /// <summary>
        /// Get WELVINIAUploadSetting from downloaded setting
        /// </summary>
        public WELVINIAEquipmentUploadSetting UploadSettingData
        {
            get
            {
                // Before a successful download this returns an empty upload setting, not null.
                if (this.DownloadSettingData != null)
                {
                    // Only the network and identity fields are copied. Each get builds a new
                    // object, so edits to it do not flow back into DownloadSettingData.
                    return new WELVINIAEquipmentUploadSetting()
                    {
                        DefaultCommunicationSpeed = this.DownloadSettingData.DefaultCommunicationSpeed,
                        DefaultGateway = this.DownloadSettingData.DefaultGateway,
                        DHCPSetting = this.DownloadSettingData.DHCPSetting,
                        Id = this.DownloadSettingData.Id,
                        IPAddress = this.DownloadSettingData.IPAddress,
                        Name = this.DownloadSettingData.Name,
                        SubnetMask = this.DownloadSettingData.SubnetMask
                    };
                }

                return new WELVINIAEquipmentUploadSetting(); ;
            }
        }

        public WELVINIAEquipmentDownloadSetting DownloadSettingData
        {
            get { return downloadsetting; }
            set { downloadsetting = value; }
        }

        public WELVINIAUserInfoSetting UserInfoSetting
        {
            get { return usersetting; }
            set { usersetting = value; }
        }
        public DMRNTPSetting NTPSetting
        {
            get { return ntpsetting; }
            set { ntpsetting = value; }
        }
        public DMRDNSSetting DNSSetting
        {
            get { return dnssetting; }
            set { dnssetting = value; }
        }
        public DMRTCPSetting TCPSetting
        {
            get { return tcpsetting; }
            set { tcpsetting = value; }
        }
        public WELVINIAVersionInfoSetting VersionInfo
        {
            get { return versionInfo; }
            set { versionInfo = value; }
        }
        public WELVINIAUnitAddressSetting UnitAddressSetting
        {
            get { return unitaddresssetting; }
            set { unitaddresssetting = value; }
        }
        public void onSaveCommand()
        {
        }

        public WELVINIA.Infrastructure.Utilities.Network.Result DownloadSetting(string Path = "")
        {
            try
            {
                // PT330 and PT340 share one set of six transactions that includes DNS and NTP;
                // DP320 uses a unit-address query in place of them.
                if (this.tempDevice is WELVINIA.Framework.Domain.DevicePT330 || this.tempDevice is WELVINIA.Framework.Domain.DevicePT340 )
                {
                    WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, this.tempDevice);
                    // Order matters here: the results are read back by position below, so adding
                    // or reordering a transaction means changing those indexes.
                    session.AddTransaction(CommandPairs.WELVINIA_EQU_SET, CommandAction.ACTION_GET, null);
                    session.AddTransaction(CommandPairs.WELVINIA_EQU_DNS, CommandAction.ACTION_GET, null);
                    session.AddTransaction(CommandPairs.WELVINIA_EQU_NTP, CommandAction.ACTION_GET, null);
                    session.AddTransaction(CommandPairs.WELVINIA_EQU_TCPIP, CommandAction.ACTION_GET, null);
                    session.AddTransaction(CommandPairs.WELVINIA_EQU_USERINFO, CommandAction.ACTION_GET, null);
                    session.AddTransaction(CommandPairs.WELVINIA_VER_VERSIONINFO, CommandAction.ACTION_ACK, null);
                    Result result = WELVINIA.App.Utilities.Authentication.Authenticate(session);
                    if (result == Result.SUCCESS)
                    {
                        // Each cast assumes the output type matches its command; a mismatch throws
                        // InvalidCastException, which the catch rethrows.
                        this.downloadsetting = (WELVINIAEquipmentDownloadSetting)session.Transactions[0].OutputSetting;
                        this.dnssetting = (DMRDNSSetting)session.Transactions[1].OutputSetting;
                        this.ntpsetting = (DMRNTPSetting)session.Transactions[2].OutputSetting;
                        this.tcpsetting = (DMRTCPSetting)session.Transactions[3].OutputSetting;
                        this.usersetting = (WELVINIAUserInfoSetting)session.Transactions[4].OutputSetting;
                        // VersionInfo is set through its property, which stores into the same
                        // versionInfo field.
                        this.VersionInfo = (WELVINIAVersionInfoSetting)session.Transactions[5].OutputSetting;
                    }
                    // On failure the fields keep values from any earlier download, and the
                    // non-success result is returned.
                    return result;
                }
                else if (this.tempDevice is WELVINIA.Framework.Domain.DeviceDP320)
                {
                    WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, this.tempDevice);
                    session.AddTransaction(CommandPairs.WELVINIA_EQU_SET, CommandAction.ACTION_GET, null);
                    session.AddTransaction(CommandPairs.WELVINIA_EQU_UNITADDR, CommandAction.ACTION_GET, null);
                    session.AddTransaction(CommandPairs.WELVINIA_EQU_TCPIP, CommandAction.ACTION_GET, null);
                    session.AddTransaction(CommandPairs.WELVINIA_EQU_USERINFO, CommandAction.ACTION_GET, null);
                    session.AddTransaction(CommandPairs.WELVINIA_VER_VERSIONINFO, CommandAction.ACTION_ACK, null);
                    Result result = WELVINIA.App.Utilities.Authentication.Authenticate(session);
                    if (result == Result.SUCCESS)
                    {
                        this.downloadsetting = (WELVINIAEquipmentDownloadSetting)session.Transactions[0].OutputSetting;
                        // Indexes shift for this device: the unit address sits at 1, so TCP/IP
                        // moves to 2, user info to 3 and version info to 4.
                        this.unitaddresssetting = (WELVINIAUnitAddressSetting)session.Transactions[1].OutputSetting;
                        this.tcpsetting = (DMRTCPSetting)session.Transactions[2].OutputSetting;
                        this.usersetting = (WELVINIAUserInfoSetting)session.Transactions[3].OutputSetting;
                        this.VersionInfo = (WELVINIAVersionInfoSetting)session.Transactions[4].OutputSetting;
                    }
                    return result;
                }
                else
                {
                    // Other device types send nothing and report SUCCESS, leaving every setting
                    // field unchanged.
                    return Result.SUCCESS;
                }
               
            }
            catch
            {
                throw;
            }
        }

        public WELVINIA.Infrastructure.Utilities.Network.Result UploadSetting(string Path = "")
        {
           // Every call throws, so callers must not rely on uploading through this model.
           throw new NotSupportedException();
        }

       
    }
    
}
