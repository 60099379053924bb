/*
 * Describes the reply carrying downloaded run-plan data. The constructor writes the
 * WELVINIA_FILE_PRGDATA response string into the header, and the data part is inherited from
 * DownloadResponseCommand.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Response.Download
{
    /// <summary>
    /// ダウンロード応答電文のデータ部に走行計画データを所持するクラスです。
    /// </summary>
    public class ProgramDataDownloadResponseCommand : DownloadResponseCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public ProgramDataDownloadResponseCommand()
        {
            ((ResponseHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_FILE_PRGDATA.ResponseCommandString, 32);
        }

        /// <summary>
        /// データ部に格納できるクラスの型を取得します。
        /// </summary>
        /// <returns>データ部に格納できるクラスの型</returns>
        public override Type ExpectedSettingType
        {
            // The factory picks this class for WELVINIA_FILE_PRGDATA; WELVINIA_FILE_PRGTODAYDATA
            // maps to TodayProgramDownloadResponseCommand instead.
            get { return typeof(WELVINIAProgramSetting); }
        }
    }
}
