/*
 * Builds the request that switches program execution and renders its log record. The constructor
 * sets the WELVINIA_CHG_CHGPRGR request string and marks the request as carrying data.
 * ExpectedSettingType names WELVINIAControlExecutionStatusSetting for the reply.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;
using WELVINIA.Framework.Network.Domain.Constant;

namespace WELVINIA.Framework.Network.Command.Request
{
    /// <summary>
    /// プログラム実行状態切り換え要求クラスです。
    /// </summary>
    public class ProgramExecutionStatusChangeRequestCommand : RequestCommand
    {
        // コンストラクタ
        public ProgramExecutionStatusChangeRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_CHG_CHGPRGR.RequestCommandString,
                32);

            // HasData is true, unlike ProgramExecutionStatusRequestCommand, which only reads the
            // state.
            this.HasData = true;
        }

        /// <summary>
        /// 要求コマンドの結果が格納されたデータの型を取得します。
        /// ダウンロード要求時に使用します。
        /// </summary>
        public override Type ExpectedSettingType
        {
            get
            {
                return typeof(WELVINIAControlExecutionStatusSetting);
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
                    // A first byte of 0 prints 実行 and any other value prints 停止. Nothing is added
                    // when the return code is non-zero.
                    if (logData.ReturnCode == 0)
                        logString += "プログラム実行切り換え " + (logData.Parameter[0] == 0 ? "実行" : "停止");
                }
            }

            return logString;
        }
    }
}
