/*
 * Describes the reply to an audio source data upload. The constructor writes the
 * WELVINIA_SOUND_SOURCE response string into the header, and HasData stays false from
 * UploadResponseCommand.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Response.Upload
{
    /// <summary>
    /// 音源データアップロード応答電文のクラスです。
    /// </summary>
    public class AudioSourceUploadResponseCommand : UploadResponseCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public AudioSourceUploadResponseCommand()
        {
            ((ResponseHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_SOUND_SOURCE.ResponseCommandString, 32);
        }

        /// <summary>
        /// データ部に格納できるクラスの型を取得します。
        /// </summary>
        /// <returns>データ部に格納できるクラスの型</returns>
        public override Type ExpectedSettingType
        {
            // This is the same type named by AudioSourceDownloadResponseCommand and
            // DeleteAudioSourceResponseCommand.
            get { return typeof(WELVINIASoundSourceSetting); }
        }
    }
}
