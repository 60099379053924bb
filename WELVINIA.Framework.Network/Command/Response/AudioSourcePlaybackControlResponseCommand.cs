/*
 * Describes the reply to an audio playback control request. The constructor writes the
 * WELVINIA_CHG_CHGSOUND response string into the header and turns the data part off.
 * ExpectedSettingType names WELVINIAControlPlaybackStatusSetting.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Response
{
    /// <summary>
    /// 音源放送制御応答電文のクラスです。
    /// </summary>
    public class AudioSourcePlaybackControlResponseCommand : ResponseCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public AudioSourcePlaybackControlResponseCommand()
        {
            ((ResponseHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_CHG_CHGSOUND.ResponseCommandString, 32);
            // Because HasData is false, Construct ignores any setting and sets SizeOfData from
            // whatever Data holds, or 0 when Data is null.
            HasData = false;
        }

        /// <summary>
        /// データ部に格納できるクラスの型を取得します。
        /// </summary>
        /// <returns>データ部に格納できるクラスの型</returns>
        public override Type ExpectedSettingType
        {
            get { return typeof(WELVINIAControlPlaybackStatusSetting); }
        }
    }
}
