/*
 * Sets the response header's command field to the "_RES" string of WELVINIA_VER_VERSIONINFO and
 * names WELVINIAVersionInfoSetting as the setting type SettingFactory builds.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Response
{
    public class VersionInfoDataResponseCommand : ResponseCommand
    {
        public VersionInfoDataResponseCommand()
        {
            ((ResponseHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_VER_VERSIONINFO.ResponseCommandString, 32);
            // This class derives from ResponseCommand directly, not from UploadResponseCommand,
            // and sets HasData itself.
            HasData = true;
        }

        public override Type ExpectedSettingType
        {
            get { return typeof(WELVINIAVersionInfoSetting); }
        }
    }
}
