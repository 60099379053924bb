/*
 * Groups the network tab's parts for binding: a MAC address string and three child view models for
 * DNS, equipment address/DHCP, and TCP. Every property goes through SetProperty, so replacing a
 * child refreshes the bound view. The class holds no logic and creates none of its children. Each
 * child stays null until it is assigned through its setter, and the uploads are handled inside the
 * children.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.Framework.Domain;
using WELVINIA.Infrastructure.Utilities.Network;
using WELVINIA.Infrastructure;
using WELVINIA.App.Utilities;

namespace WELVINIA.App.ViewModel.UnitSetting
{
    class WELVINIANetworkViewModel : WorkspaceViewModel
    {
        #region PublicProperty
        /// <summary>
        /// The name to display in the header of the tab
        /// </summary>
        public override string DisplayName
        {
            // The tab header text comes from the resource strings, not from the data.
            get { return Resources.TabNameNetwork; }
        }
        /// <summary>
        /// Take the MACAddress item
        /// </summary>
        public string MACAddress
        {
            set
            {
                // The name passed to SetProperty matches the property's name, which is what bound
                // views listen for.
                SetProperty(ref this.macAddress, value, "MACAddress");
            }
            get
            {
                return this.macAddress;
            }
        }
        /// <summary>
        /// Take the DNSSetting item
        /// </summary>
        public DMRDNSSettingViewModel DNSSetting
        {
            set
            {
                SetProperty(ref this.dnsSetting, value, "DNSSetting");
            }
            get
            {
                return this.dnsSetting;
            }

        }
        /// <summary>
        /// Take the DHCPSetting item
        /// </summary>
        public WELVINIAEquipmentDownloadSettingViewModel DHCPSetting
        {
            set
            {
                SetProperty(ref this.dhcpSetting, value, "DHCPSetting");
            }
            get
            {
                return this.dhcpSetting;
            }
        }
        /// <summary>
        /// Take the TCPSetting 
        /// </summary>
        public DMRTCPSettingViewModel TCPSetting
        {
            set
            {
                SetProperty(ref this.tcpSetting, value, "TCPSetting");
            }
            get
            {
                return this.tcpSetting;
            }
        }
        #endregion
        #region PrivateProperties
        /// <summary>
        /// Null until a value is assigned through MACAddress.
        /// </summary>
        private string macAddress = null;
        private DMRDNSSettingViewModel dnsSetting;
        private WELVINIAEquipmentDownloadSettingViewModel dhcpSetting;
        private DMRTCPSettingViewModel tcpSetting;
        #endregion
    }
}
