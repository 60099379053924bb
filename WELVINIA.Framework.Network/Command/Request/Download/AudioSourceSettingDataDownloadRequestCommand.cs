/*
 * Download request for audio setting data, sent with request class 1. HasData stays false from
 * DownloadRequestCommand, so Construct sends only a header with SizeOfData 0, and
 * IsCorrectInputSetting accepts any setting despite the declared WELVINIAAudioSetting type.
 */
using System;

using WELVINIA.Framework.Network.Domain;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;

using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Utilities;

namespace WELVINIA.Framework.Network.Command.Request.Download
{
    /// <summary>
    /// Send Audio Setting Data to the Remote Device
    /// </summary>
    public class AudioSourceSettingDataDownloadRequestCommand : DownloadRequestCommand
    {

        #region コンストラクタ

        /// <summary>
        /// Constructor
        /// </summary>
        public AudioSourceSettingDataDownloadRequestCommand()
            : base()
        {
            RequestHeader header = (RequestHeader)this.Header;
            // The command name is written into a 32-byte header field.
            header.Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE.RequestCommandString, 32);
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// Expected Setting Type parameter
        /// </summary>
        public override Type ExpectedSettingType
        {
            get
            {
                return typeof(WELVINIAAudioSetting);
            }
        }

        #endregion
    }
}
