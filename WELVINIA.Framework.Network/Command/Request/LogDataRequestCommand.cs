/*
 * Builds the log-data request and renders its stored log record. The constructor sets the
 * WELVINIA_EVENT_LOGDATA request string and clears HasData. On return code zero, the log method
 * writes the acquisition time as six parameter bytes joined one after another.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request
{
    /// <summary>
    /// ログデータ要求クラスです。
    /// </summary>
    public class LogDataRequestCommand : RequestCommand
    {
        // コンストラクタ
        public LogDataRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_EVENT_LOGDATA.RequestCommandString,
                32);

            // HasData is false, matching SeedRequestCommand and SDCardCapacityCheckRequestCommand.
            this.HasData = false;
        }

        /// <summary>
        /// 要求コマンドの結果が格納されたデータの型を取得します。
        /// ダウンロード要求時に使用します。
        /// </summary>
        public override Type ExpectedSettingType
        {
            get
            {
                return typeof(WELVINIALogDataSetting);
            }
        }

        /// <summary>
        /// ログデータ一覧画面上に表示するログの内容を生成する。
        /// </summary>
        /// <returns>コマンドログの内容</returns>
        public override string GetLogStringFromBinraryData(byte[] binaryLogData)
        {
            string logString = "";

            // A record under 27 bytes is not parsed, so the result is the empty string.
            if (binaryLogData.Length >= 27)
            {
                // The argument 6 matches the six Parameter bytes read below.
                CommandLogData logData = CommandLogData.PasteLNetworkLogData(binaryLogData, 6);

                if (logData != null)
                {
                    logString = logData.CommandString + System.Environment.NewLine;
                    if (logData.ReturnCode == 0)
                    {
                        logString += "ログ取得時刻" + " ";

                        // The six bytes are appended in decimal with no padding or separators. For
                        // example, bytes 24, 1, 5, 9, 30, 0 give "24159300".
                        logString += logData.Parameter[0].ToString();
                        logString += logData.Parameter[1].ToString();
                        logString += logData.Parameter[2].ToString();
                        logString += logData.Parameter[3].ToString();
                        logString += logData.Parameter[4].ToString();
                        logString += logData.Parameter[5].ToString();
                    }
                }
            }

            return logString;
        }
    }
}
