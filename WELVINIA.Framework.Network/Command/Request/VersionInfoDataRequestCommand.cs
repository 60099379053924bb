/*
 * Describes the version-information request and formats its reply for logging. The constructor
 * writes the WELVINIA_VER_VERSIONINFO request string into the header and sends no data part.
 * GetLogStringFromBinraryData parses replies of at least 27 bytes and, when the return code is
 * zero, converts the whole parameter array to text.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request
{
    /// <summary>
    /// バージョン情報リクエスト電文のクラスです。
    /// </summary>
    public class VersionInfoDataRequestCommand : RequestCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public VersionInfoDataRequestCommand()
        {
            ((RequestHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_VER_VERSIONINFO.RequestCommandString, 32);
            // This is set after the RequestCommand constructor runs, so the request is built
            // without a data part.
            HasData = false;
        }

        /// <summary>
        /// データ部に格納できるクラスの型を取得します。
        /// </summary>
        /// <returns>データ部に格納できるクラスの型</returns>
        public override Type ExpectedSettingType
        {
            get { return typeof(WELVINIAVersionInfoSetting); }
        }

        /// <summary>
        /// 受信した応答電文の詳細情報を取得します。
        /// </summary>
        /// <param name="binaryLogData">受信した応答電文を示すbyte配列</param>
        public override string GetLogStringFromBinraryData(byte[] binaryLogData)
        {
            string detailedLog = "";
            // Shorter arrays return the empty string without being parsed.
            if (binaryLogData.Length >= 27)
            {
                // Passes 0 as the second argument, while the unit-address and volume upload
                // requests pass 1.
                CommandLogData commandLogData = CommandLogData.PasteLNetworkLogData(binaryLogData, 0);
                if (commandLogData != null)
                {
                    detailedLog = commandLogData.CommandString + Environment.NewLine;
                    // A non-zero return code logs only the command string and a newline.
                    if (commandLogData.ReturnCode == 0)
                    {
                        // Unlike the other log methods, this one converts the entire Parameter
                        // array with ByteConverter rather than just its first element.
                        detailedLog += "バージョン情報 " + ByteConverter.ConvertByteArrayToString(commandLogData.Parameter);
                    }
                }
            }
            return detailedLog;
        }
    }
}
