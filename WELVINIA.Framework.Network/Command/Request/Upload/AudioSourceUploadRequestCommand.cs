/*
 * Builds the request that sends audio source data and renders its log record. The constructor sets
 * the WELVINIA_SOUND_SOURCE request string after the upload base has set the request class and
 * HasData. On return code zero, the log method names the source from a kind byte and a number
 * byte.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request.Upload
{
    /// <summary>
    /// 音源データ送信要求クラスです。
    /// </summary>
    public class AudioSourceUploadRequestCommand : UploadRequestCommand
    {
        // コンストラクタ
        public AudioSourceUploadRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_SOUND_SOURCE.RequestCommandString,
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
                return typeof(WELVINIASoundSourceSetting);
            }
        }

        /// <summary>
        /// ログデータ一覧画面上に表示するログの内容を生成する。
        /// </summary>
        /// <returns>コマンドログの内容</returns>
        public override string GetLogStringFromBinraryData(byte[] binaryLogData)
        {
            string logString = "";

            // Records shorter than 27 bytes give the empty string.
            if (binaryLogData.Length >= 27)
            {
                // The argument 2 matches the two Parameter bytes read below.
                CommandLogData logData = CommandLogData.PasteLNetworkLogData(binaryLogData, 2);

                if (logData != null)
                {
                    logString = logData.CommandString + System.Environment.NewLine;
                    if (logData.ReturnCode == 0)
                    {
                        logString += "音源データ ";
                        // With number 12, code 1 gives "MSG012" and code 4 gives "SD12". Other
                        // codes, including the 2 and 3 that the status log shows as LIST and ORG,
                        // print only the "音源データ " label.
                        byte code = logData.Parameter[0];
                        byte num = logData.Parameter[1];
                        if (code == 1)
                            logString += String.Format("MSG{0:d3}", num);
                        else if (code == 4)
                            logString += String.Format("SD{0:d}", num);
                    }
                }
            }

            return logString;
        }
    }
}
