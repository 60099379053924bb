/*
 * Describes the run-number status reply. The constructor writes the WELVINIA_STAT_GETSTATUS
 * response string into the header and turns the data part on.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Response
{
    /// <summary>
    /// 走行番号ステータス応答電文を表すクラスです。
    /// </summary>
    public class ProgramExecutionStatusResponseCommand : ResponseCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public ProgramExecutionStatusResponseCommand()
        {
            ((ResponseHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_STAT_GETSTATUS.ResponseCommandString, 32);
            // Because this is true, Construct requires a setting, normally
            // WELVINIAProgramExecutionStatusSetting, and packs it into Data.
            HasData = true;
        }

        /// <summary>
        /// データ部に格納できるクラスの型を取得します。
        /// </summary>
        /// <returns>データ部に格納できるクラスの型</returns>
        public override Type ExpectedSettingType
        {
            get { return typeof(WELVINIAProgramExecutionStatusSetting); }
        }
    }
}
