/*
 * Holds an IP address, stored as IPAddressBytes, and a TCP port as plain settable properties.
 */
using System;
using WELVINIA.Infrastructure.Validation;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIANetworkSetting : WELVINIASettingBaseClass
    {
        public IPAddressBytes IPAddress {get; set;}
        public int TCPPort {get; set;}

        public override bool Validate()
        {
            throw new NotImplementedException();
        }
        public override ValidationResult Validate(string message)
        {
            throw new NotImplementedException();
        }
    }
}
