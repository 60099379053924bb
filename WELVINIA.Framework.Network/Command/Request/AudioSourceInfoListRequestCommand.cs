/*
 * Request for the device's audio source status list. It has no body, so Construct only sets
 * SizeOfData to 0 and the unit type, and IsCorrectInputSetting accepts any setting.
 */
using System;

using WELVINIA.Framework.Network.Domain;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;

using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Utilities;

namespace WELVINIA.Framework.Network.Command.Request
{
    public class AudioSourceInfoListRequestCommand : RequestCommand
    {
        #region コンストラクタ

        public AudioSourceInfoListRequestCommand()
            : base()
        {
            RequestHeader header = (RequestHeader)this.Header;
            // The command name is written into a 32-byte header field.
            header.Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_SD_WAVSTATUS.RequestCommandString, 32);
            this.HasData = false;
        }

        #endregion

        #region パブリックメソッド


        public override Type ExpectedSettingType
        {
            get
            {
                return typeof(WELVINIAAudioSourceInfoListSetting);
            }
        }

        #endregion
    }
}
