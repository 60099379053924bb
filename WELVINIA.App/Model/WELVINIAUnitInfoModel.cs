/*
 * Reads the device's identity and network configuration in one authenticated session and stores
 * each part in a public property: version info, equipment settings, TCP/IP, NTP and DNS. The five
 * transactions are queued in a fixed order and their outputs are read back by that position, so
 * changing the order or inserting a transaction means shifting every index. Uploading is not
 * supported.
 */
using WELVINIA.App.Utilities;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Utilities.Network;
using System;

namespace WELVINIA.App.Model
{
    public class WELVINIAUnitInfoModel : IDMRNetwork
    {
        private Device targetDevice;
        public WELVINIAVersionInfoSetting VersionInfo { get; set; }
        public DMRTCPSetting TCPSetting { get; set; }

        public WELVINIAEquipmentDownloadSetting EquipmentDownloadSetting { get; set; }

        public DMRDNSSetting DNSSetting { get; set; }

        public DMRNTPSetting DMRNTPSetting { get; set; }

        public Result DownloadSetting(string Path = "")
        {
            try
            {
                // A new device object is created on every download, so each download uses the
                // device credentials as they are at the time of the call.
                targetDevice = DeviceFactory.CreateDevice();
                WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                // Version info is requested and the other four are RESPONSE reads with no input.
                // Their outputs land at indexes 0 to 4 in the order they are added.
                session.AddTransaction(CommandPairs.WELVINIA_VER_VERSIONINFO, CommandAction.REQUEST, null);
                session.AddTransaction(CommandPairs.WELVINIA_EQU_SET, CommandAction.RESPONSE, null);
                session.AddTransaction(CommandPairs.WELVINIA_EQU_TCPIP, CommandAction.RESPONSE, null);
                session.AddTransaction(CommandPairs.WELVINIA_EQU_NTP, CommandAction.RESPONSE, null);
                session.AddTransaction(CommandPairs.WELVINIA_EQU_DNS, CommandAction.RESPONSE, null);
                Result result = Authentication.Authenticate(session);
                // Properties are assigned only when the whole session returns OK. Otherwise they
                // keep any earlier values, and the failing result is returned to the caller.
                if (result == Result.OK)
                {
                    VersionInfo = (WELVINIAVersionInfoSetting)session.Transactions[0].OutputSetting;

                    EquipmentDownloadSetting = (WELVINIAEquipmentDownloadSetting)session.Transactions[1].OutputSetting;
                    
                    TCPSetting = (DMRTCPSetting)session.Transactions[2].OutputSetting;
                    
                    // The NTP output is at index 3 and DNS is at index 4, matching the order in
                    // which they were queued.
                    DMRNTPSetting = (DMRNTPSetting)session.Transactions[3].OutputSetting;
                    
                    DNSSetting = (DMRDNSSetting)session.Transactions[4].OutputSetting;
                }
                return result;
            }
            catch
            {
                throw;
            }
        }

        public Result UploadSetting(string Path = "")
        {
            // Every call throws, so callers of this model can only download.
            throw new NotSupportedException();
        }
    }
}
