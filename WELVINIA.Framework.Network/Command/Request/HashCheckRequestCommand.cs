/*
 * Builds the hash-value authentication request. The constructor sets the WELVINIA_CERTIF_HASHCOMP
 * request string as the header command and sets HasData. ExpectedSettingType names
 * WELVINIAHashSetting for the reply.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;
using WELVINIA.Framework.Network.Domain.Constant;

namespace WELVINIA.Framework.Network.Command.Request
{
    /// <summary>
    /// ハッシュ値認証要求クラスです。
    /// </summary>
    public class HashCheckRequestCommand : RequestCommand
    {
        // コンストラクタ
        public HashCheckRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_CERTIF_HASHCOMP.RequestCommandString,
                32);

            // HasData is true here, while SeedRequestCommand sets it to false.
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
                return typeof(WELVINIAHashSetting);
            }
        }
    }
}
