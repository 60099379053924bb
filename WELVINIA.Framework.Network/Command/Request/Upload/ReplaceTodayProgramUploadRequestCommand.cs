/*
 * Builds the request that replaces today's program and renders its log record. The constructor
 * sets the WELVINIA_CHG_PRGTODAYDATA request string, which the factory accepts only under the
 * Upload action. On return code zero, the log method shows the program number from the first
 * parameter byte.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request.Upload
{
    /// <summary>
    /// 当日プログラム変更要求クラスです。
    /// </summary>
    public class ReplaceTodayProgramUploadRequestCommand : UploadRequestCommand
    {
        // コンストラクタ
        public ReplaceTodayProgramUploadRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_CHG_PRGTODAYDATA.RequestCommandString,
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
                return typeof(WELVINIAChangeTodayProgramSetting);
            }
        }

        /// <summary>
        /// ログデータ一覧画面上に表示するログの内容を生成する。
        /// </summary>
        /// <returns>コマンドログの内容</returns>
        public override string GetLogStringFromBinraryData(byte[] binaryLogData)
        {
            string logString = "";

            // A record shorter than 27 bytes gives the empty string.
            if (binaryLogData.Length >= 27)
            {
                // The argument 1 matches the single Parameter byte read below.
                CommandLogData logData = CommandLogData.PasteLNetworkLogData(binaryLogData, 1);

                if (logData != null)
                {
                    logString = logData.CommandString + System.Environment.NewLine;
                    if (logData.ReturnCode == 0)
                    {
                        // The "D" in the format is literal text, so a byte of 3 gives "プログラム番号
                        // D03". Zero prints プログラムなし instead.
                        if (logData.Parameter[0] > 0)
                            logString += "プログラム番号 " + String.Format("D{0:d2}", logData.Parameter[0]);
                        else
                            logString += "プログラム番号 プログラムなし";
                    }
                }
            }

            return logString;
        }
    }
}
