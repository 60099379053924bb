/*
 * Describes the reply carrying downloaded equipment settings. The constructor writes the
 * WELVINIA_EQU_SET response string into the header, and the data part is inherited from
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
    /// 装置設定ダウンロード応答電文のクラスです。
    /// </summary>
    public class EquipmentSettingsDownloadResponseCommand : DownloadResponseCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public EquipmentSettingsDownloadResponseCommand()
        {
            ((ResponseHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_EQU_SET.ResponseCommandString, 32);
        }

        /// <summary>
        /// データ部に格納できるクラスの型を取得します。
        /// </summary>
        /// <returns>データ部に格納できるクラスの型</returns>
        public override Type ExpectedSettingType
        {
            // The factory returns this class only for WELVINIA_EQU_SET with Download; with Upload
            // it returns EquipmentSettingUploadResponseCommand.
            get { return typeof(WELVINIAEquipmentDownloadSetting); }
        }
    }
}
