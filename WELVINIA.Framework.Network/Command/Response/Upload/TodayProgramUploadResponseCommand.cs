/*
 * Sets the response header's 32-byte command field to the "_RES" string of
 * WELVINIA_FILE_PRGTODAYDATA, and names WELVINIATodayProgramSetting as the type SettingFactory
 * builds to unpack the data.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Response.Upload
{
    public class TodayProgramUploadResponseCommand : UploadResponseCommand
    {
        public TodayProgramUploadResponseCommand()
        {
            ((ResponseHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_FILE_PRGTODAYDATA.ResponseCommandString, 32);
        }

        /// <summary>
        /// SettingFactory finds this type's public constructor that takes one
        /// WELVINIASettingBaseClass, so the type needs one.
        /// </summary>
        public override Type ExpectedSettingType
        {
            get { return typeof(WELVINIATodayProgramSetting); }
        }
    }
}
