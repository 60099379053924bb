/*
 * Response to the user-info download. The constructor writes the response command string paired
 * with WELVINIA_EQU_USERINFO into the header as a 32-byte array. ExpectedSettingType names
 * WELVINIAUserInfoSetting.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Response.Download
{
    public class UserInforDownloadResponseCommand : DownloadResponseCommand
    {
        public UserInforDownloadResponseCommand()
        {
            ((ResponseHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_EQU_USERINFO.ResponseCommandString, 32);
        }

        public override Type ExpectedSettingType
        {
            get { return typeof(WELVINIAUserInfoSetting); }
        }
    }
}
