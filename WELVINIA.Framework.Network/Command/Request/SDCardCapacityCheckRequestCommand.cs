/*
 * Builds the SD-card free-space request and renders its log record. The constructor sets the
 * WELVINIA_SOUND_SDCHECK request string and clears HasData. On return code zero, the log method
 * converts the parameter bytes to a 64-bit count and prints it with a "byte" suffix.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;
using WELVINIA.Framework.Network.Domain.Constant;

namespace WELVINIA.Framework.Network.Command.Request
{
    /// <summary>
    /// SDカード容量チェック要求クラスです。
    /// </summary>
    public class SDCardCapacityCheckRequestCommand : RequestCommand
    {
        // コンストラクタ
        public SDCardCapacityCheckRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_SOUND_SDCHECK.RequestCommandString,
                32);

            // HasData is false, so this request is marked as carrying no data.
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
                return typeof(DMRSDCardCapacitySetting);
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
                // The argument 8 matches the eight Parameter bytes that become the Int64 below.
                CommandLogData logData = CommandLogData.PasteLNetworkLogData(binaryLogData, 8);

                if (logData != null)
                {
                    logString = logData.CommandString + System.Environment.NewLine;
                    // The count is signed 64-bit and printed in decimal. A non-zero return code
                    // leaves only the command line.
                    if (logData.ReturnCode == 0)
                        logString += "SD空き容量 " + ByteConverter.ConvertByteArrayToInt64(logData.Parameter) + "byte";
                }
            }

            return logString;
        }
    }
}
