/*
 * Response to the TCP/IP upload. Its header command holds the 32-byte form of WELVINIA_EQU_TCPIP's
 * response string, and ExpectedSettingType returns DMRTCPSetting.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Response.Upload
{
    public class TCPIPUploadResponseCommand : UploadResponseCommand
    {
        public TCPIPUploadResponseCommand()
        {
            ((ResponseHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_EQU_TCPIP.ResponseCommandString, 32);
        }

        public override Type ExpectedSettingType
        {
            get { return typeof(DMRTCPSetting); }
        }
    }
}
