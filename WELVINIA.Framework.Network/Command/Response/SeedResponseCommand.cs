/*
 * Describes the seed reply. The constructor writes the WELVINIA_CERTIF_SEED response string into
 * the header and turns the data part on.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Response
{
    /// <summary>
    /// seed電文のクラスです。
    /// </summary>
    public class SeedResponseCommand : ResponseCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public SeedResponseCommand()
        {
            ((ResponseHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_CERTIF_SEED.ResponseCommandString, 32);
            // The factory returns this class only for WELVINIA_CERTIF_SEED with the None action;
            // Construct then needs a setting to pack.
            HasData = true;
        }

        /// <summary>
        /// データ部に格納できるクラスの型を取得します。
        /// </summary>
        /// <returns>データ部に格納できるクラスの型</returns>
        public override Type ExpectedSettingType
        {
            get { return typeof(WELVINIASeedSetting); }
        }
    }
}
