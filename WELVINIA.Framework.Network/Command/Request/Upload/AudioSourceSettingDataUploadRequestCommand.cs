/*
 * Builds the request that sends the audio source setting data. The constructor runs
 * UploadRequestCommand's setup first and then sets the WELVINIA_FILE_SOUNDRESOUCE request string,
 * converted with a length of 32, as the header command.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request.Upload
{
    /// <summary>
    /// 音源設定データ送信要求クラスです。
    /// </summary>
    public class AudioSourceSettingDataUploadRequestCommand : UploadRequestCommand
    {
        // コンストラクタ
        public AudioSourceSettingDataUploadRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_FILE_SOUNDRESOUCE.RequestCommandString,
                32);
        }

        /// <summary>
        /// 要求コマンドの結果が格納されたデータの型を取得します。
        /// ダウンロード要求時に使用します。
        /// </summary>
        public override Type ExpectedSettingType
        {
            get
            {
                // The factory maps the same string under Download to
                // AudioSourceSettingDataDownloadRequestCommand.
                return typeof(WELVINIAAudioSetting);
            }
        }
    }
}
