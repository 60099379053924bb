/*
 * Describes the upload request for today's schedule data. The constructor writes the
 * WELVINIA_FILE_PRGTODAYDATA request string into the request header and leaves HasData as
 * UploadRequestCommand sets it. ExpectedSettingType names WELVINIATodayProgramSetting as the class
 * stored in the data part.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request.Upload
{
    /// <summary>
    /// 本日ダイヤデータアップロードリクエスト電文のクラスです。
    /// </summary>
    public class TodayProgramUploadRequestCommand : UploadRequestCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public TodayProgramUploadRequestCommand()
        {
            ((RequestHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_FILE_PRGTODAYDATA.RequestCommandString, 32);
        }

        /// <summary>
        /// データ部に格納できるクラスの型を取得します。
        /// </summary>
        /// <returns>データ部に格納できるクラスの型</returns>
        public override Type ExpectedSettingType
        {
            // The same setting class is named by TodayProgramDownloadResponseCommand, so both
            // directions describe the schedule with one type.
            get { return typeof(WELVINIATodayProgramSetting); }
        }
    }
}
