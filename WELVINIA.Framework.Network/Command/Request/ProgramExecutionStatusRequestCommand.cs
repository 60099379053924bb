/*
 * Builds the program-execution status request and turns its log record into a multi-line summary.
 * The constructor sets the WELVINIA_STAT_GETSTATUS request string and clears HasData. On return
 * code zero, the log method reads five parameter bytes in order: the run state, the program
 * number, the playback state, and a source kind and number for the audio being played.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request
{
    /// <summary>
    /// プログラム実行状態要求クラスです。
    /// </summary>
    public class ProgramExecutionStatusRequestCommand : RequestCommand
    {
        // コンストラクタ
        public ProgramExecutionStatusRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_STAT_GETSTATUS.RequestCommandString,
                32);
            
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
                return typeof(WELVINIAProgramExecutionStatusSetting);
            }
        }

        /// <summary>
        /// ログデータ一覧画面上に表示するログの内容を生成する。
        /// </summary>
        /// <returns>コマンドログの内容</returns>
        public override string GetLogStringFromBinraryData(byte[] binaryLogData)
        {
            string logString = "";

            // A record shorter than 27 bytes is not parsed, and the method returns the empty
            // string.
            if (binaryLogData.Length >= 27)
            {
                // The argument 5 matches the five Parameter bytes read below.
                CommandLogData logData = CommandLogData.PasteLNetworkLogData(binaryLogData, 5);

                if (logData != null)
                {
                    logString = logData.CommandString + System.Environment.NewLine;
                    if (logData.ReturnCode == 0)
                    {
                        // 0 prints 実行中 and any other value prints 停止中.
                        logString += "プログラム実行状態 " + (logData.Parameter[0] == 0 ? "実行中" : "停止中") + System.Environment.NewLine;
                        // The "D" in the format is literal text, so 7 gives "D07" and 12 gives
                        // "D12". Zero prints プログラムなし instead.
                        if (logData.Parameter[1] > 0)
                            logString += "プログラム番号 " + string.Format("D{0:d2}", logData.Parameter[1]) + System.Environment.NewLine;
                        else
                            logString += "プログラム番号 プログラムなし" + System.Environment.NewLine;

                        logString += "音源再生状態 " + (logData.Parameter[2] == 0 ? "再生中" : "停止中") + System.Environment.NewLine;
                        logString += "\u008D再生音源データ ";

                        // Byte 3 picks the source kind and byte 4 its number. With number 7, code
                        // 1 gives "MSG007", 4 gives "SD7", 3 gives "ORG7" and 2 gives "LIST07".
                        // Any other code leaves the line with only its label.
                        byte code = logData.Parameter[3];
                        byte num = logData.Parameter[4];
                        if (code == 1)
                            logString += String.Format("MSG{0:d3}", num);
                        else if (code == 4)
                            logString += String.Format("SD{0:d}", num);
                        else if (code == 3)
                            logString += String.Format("ORG{0:d}", num);
                        else if (code == 2)
                            logString += String.Format("LIST{0:d2}", num);
                    }
                }
            }

            return logString;
        }
    }
}
