/*
 * Describes the SD card capacity check reply. The constructor writes the WELVINIA_SOUND_SDCHECK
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
    /// SDカード容量チェックコマンドのクラスです。
    /// </summary>
    public class SDCardCapacityCheckResponseCommand : ResponseCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public SDCardCapacityCheckResponseCommand()
        {
            ((ResponseHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_SOUND_SDCHECK.ResponseCommandString, 32);
            // Because this is true, Construct throws ArgumentNullException without a setting and
            // otherwise packs it into Data.
            HasData = true;
        }

        /// <summary>
        /// データ部に格納できるクラスの型を取得します。
        /// </summary>
        /// <returns>データ部に格納できるクラスの型</returns>
        public override Type ExpectedSettingType
        {
            get { return typeof(DMRSDCardCapacitySetting); }
        }
    }
}
