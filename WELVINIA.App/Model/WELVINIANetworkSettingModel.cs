/*
 * Holds the IP address and TCP port used to reach a device, loads them from a shared configuration
 * store, and can test whether a connection opens. The constructor calls Load, which validates the
 * stored address and port; if either is invalid it shows a warning dialog and leaves the defaults
 * in place. onSaveCommand writes new values straight to the configuration, Save is unsupported,
 * and Connect opens and closes a short test connection.
 */
using System;
using WELVINIA.Infrastructure.Configuration;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Framework.Network.Client;
using System.Threading;

namespace WELVINIA.App.Model
{
    class WELVINIANetworkSettingModel : IDMRFile
    {
        private static IDMRConfiguration configuration = new WELVINIAConfiguration();

        DMRTCPClient client;
        WELVINIANetworkSetting networksetting;
        public WELVINIANetworkSettingModel()
        {
            networksetting = new WELVINIANetworkSetting();
            // Load runs during construction, so an invalid stored setting shows a dialog as soon
            // as the model is created.
            this.Load();
        }

        public IPAddressBytes IPAddress
        {
            get
            {
                return networksetting.IPAddress;
            }
            set
            {
                networksetting.IPAddress = value;
            }
        }

        public int TCPPort
        {
            get
            {
                return networksetting.TCPPort;
            }
            set
            {
                networksetting.TCPPort = value;
            }
        }
        public void onSaveCommand(string ip, int port)
        {
            configuration.DMRIPAddr = ip;
            configuration.DMRTCPPort = port.ToString();
        }
        public void Save(string fullPath = null)
        {
            throw new NotSupportedException();
        }

        public void Load(string fullPath = null)
        {
            try
            {
                string ipaddr = configuration.DMRIPAddr.ToString();
                // An invalid address returns before the port is read, so neither value is applied
                // and the earlier defaults stay.
                if (Validation.CheckIPValid(ipaddr) == false)
                {
                    CustomMessageBox.ShowDialogWarning(Resources.ErrorCodeInvalidIPAddress);
                    return;
                }

                string port = configuration.DMRTCPPort;
                // int.Parse throws on non-numeric text, which lands in the catch and shows the
                // generic failure dialog instead of the port warning.
                if (IPValidation.IsValidPort(int.Parse(port)).Code != Infrastructure.Enums.ErrorCode.NoError)
                {
                    CustomMessageBox.ShowDialogWarning(Resources.ErrorCodeInvalidPort);
                    return;
                }

                string[] ipAddressSplit = ipaddr.Split('.');
                networksetting.IPAddress = new IPAddressBytes(Convert.ToByte(ipAddressSplit[0]), Convert.ToByte(ipAddressSplit[1]), Convert.ToByte(ipAddressSplit[2]), Convert.ToByte(ipAddressSplit[3]));
                networksetting.TCPPort = Convert.ToInt32(port);
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }
        public bool Connect(string ip, int port)
        {
            try
            {
                client = new DMRTCPClient(ip, port, 60000);
                client.Connect();
                // The connection stays open for one second before it is closed; true means only
                // that connecting and disconnecting did not throw.
                Thread.Sleep(1000);
                client.Disconnect();
                return true;
            }
            catch (Exception)
            {
                // client is still null if the constructor threw. The field is cleared only on
                // failure, so after a success it keeps the last client.
                if (client != null)
                {
                    client.Disconnect();
                    client = null;
                }
                return false;
            }
        }


    }
}
