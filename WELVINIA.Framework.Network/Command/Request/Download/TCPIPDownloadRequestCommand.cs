/*
 * Builds the TCP/IP settings read request and turns a stored binary log record of it into display
 * text. The constructor puts the WELVINIA_EQU_TCPIP request string into the header.
 * GetLogStringFromBinraryData parses the record with CommandLogData and, on return code zero, adds
 * the port number converted from Parameter to an unsigned 16-bit value.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request.Download
{
    /// <summary>
    /// TCP/IPデータ読出し要求コマンドクラスです。
    /// </summary>
    public class TCPIPDownloadRequestCommand : DownloadRequestCommand
    {
        // コンストラクタ
        public TCPIPDownloadRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_EQU_TCPIP.RequestCommandString,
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
                return typeof(DMRTCPSetting);
            }
        }

        /// <summary>
        /// ログデータ一覧画面上に表示するログの内容を生成する。
        /// </summary>
        /// <returns>コマンドログの内容</returns>
        public override string GetLogStringFromBinraryData(byte[] binaryLogData)
        {
            string logString = "";

            // Records shorter than 27 bytes are not parsed, and the method returns the empty
            // string.
            if (binaryLogData.Length >= 27)
            {
                // The argument 2 matches the two Parameter bytes that become the port number
                // below.
                CommandLogData logData = CommandLogData.PasteLNetworkLogData(binaryLogData, 2);

                if (logData != null)
                {
                    logString = logData.CommandString + System.Environment.NewLine;
                    // With a non-zero return code only the command line and its newline are
                    // returned, with no port.
                    if (logData.ReturnCode == 0)
                        logString += "ポート番号" + ByteConverter.ConvertByteArrayToUInt16(logData.Parameter);
                }
            }

            return logString;
        }
    }
}
