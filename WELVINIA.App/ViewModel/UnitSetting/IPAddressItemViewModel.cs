using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.Validation;
using System;
using System.Net;

namespace WELVINIA.App.ViewModel.UnitSetting
{
    /// <summary>
    /// a class is used to display the IP Address to the user screen
    /// </summary>
    class IPAddressItemViewModel : ViewModelBase
    {
        public string Name { get; set; }

        public IPAddressBytes IPAddress { get; set; }

        public IPAddressMode Mode { get; set; }

        bool enable = true;

        public IPAddressItemViewModel(string name, IPAddressBytes ipaddress, IPAddressMode mode)
        {
            this.Name = name;
            // A null address is replaced with an empty one, so the octet setters always have an
            // instance to write into.
            this.IPAddress = ipaddress ?? new IPAddressBytes("");
            this.Mode = mode;

        }

        /// <summary>
        /// check the textbox is enable or not
        /// </summary>
        public bool Enable
        {
            get
            {
                return enable;
            }
            // Disabling clears all four octets, and through their setters the shared
            // IPAddressBytes as well. Re-enabling does not restore them.
            set
            {
                enable = value;
                if (!value)
                {
                    IPAddress1 = "";
                    IPAddress2 = "";
                    IPAddress3 = "";
                    IPAddress4 = "";
                }
                OnPropertyChanged("Enable");
            }
        }

        private string ipaddress1;
        private string ipaddress2;
        private string ipaddress3;
        private string ipaddress4;

        /// <summary>
        /// These functions below are used to check the correctnest of IP Address
        /// </summary>
        public string IPAddress1
        {
            // Each read re-splits IPAddress.ToString(), so the cached field is returned unchanged
            // only while IPAddress is null. Index 0 always exists after Split; the other getters
            // guard the length.
            get
            {
                if (IPAddress != null)
                {
                    string[] addr = IPAddress.ToString().Split('.');
                    ipaddress1 = addr[0];
                }
                return ipaddress1;
            }
            set
            {
                try
                {
                    // The field is set before Byte1. If Byte1 throws, the field keeps the new
                    // text, no notification is raised, and the exception propagates.
                    ipaddress1 = value;
                    IPAddress.Byte1 = value;

                    OnPropertyChanged("IPAddress1");
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public string IPAddress2
        {
            get
            {
                if (IPAddress != null)
                {
                    string[] addr = IPAddress.ToString().Split('.');
                    ipaddress2 = addr.Length > 1 ? addr[1] : "";
                }
                return ipaddress2;
            }
            set
            {
                try
                {
                    ipaddress2 = value;
                    IPAddress.Byte2 = value;

                    OnPropertyChanged("IPAddress2");
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }
        public string IPAddress3
        {
            get
            {
                if (IPAddress != null)
                {
                    string[] addr = IPAddress.ToString().Split('.');
                    ipaddress3 = addr.Length > 2 ? addr[2] : "";
                }
                return ipaddress3;
            }
            set
            {
                try
                {
                    ipaddress3 = value;
                    IPAddress.Byte3 = value;

                    OnPropertyChanged("IPAddress3");
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        public string IPAddress4
        {
            get
            {
                if (IPAddress != null)
                {
                    string[] addr = IPAddress.ToString().Split('.');
                    ipaddress4 = addr.Length > 3 ? addr[3] : "";
                }
                return ipaddress4;
            }
            set
            {
                try
                {
                    ipaddress4 = value;
                    IPAddress.Byte4 = value;

                    OnPropertyChanged("IPAddress4");
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }
        private string GetErrorString(IPAddressMode mode)
        {
            switch (mode)
            {
                case IPAddressMode.Normal:
                    return Resources.ErrorCodeInvalidIPAddress;

                case IPAddressMode.Multicast:
                    return Resources.ErrorCodeInvalidIPAddress;

                case IPAddressMode.Multisend:
                    return Resources.ErrorCodeInvalidIPAddress;

                case IPAddressMode.NotSubnetMask:
                default:
                    return Resources.ErrorCodeInvalidIPAddress;
            }
        }
    }
}
