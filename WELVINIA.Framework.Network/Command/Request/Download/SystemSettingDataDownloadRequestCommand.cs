/*
 * Builds the request that reads the system initialization data. The constructor stores the
 * WELVINIA_FILE_SYSTEMSET request string, converted with a length of 32, as the header command.
 * The factory creates it for that string under the Download action.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request.Download
{
    /// <summary>
    /// システム初期化情報データ読出し要求コマンドクラスです。
    /// </summary>
    public class SystemSettingDataDownloadRequestCommand : DownloadRequestCommand
    {
        // コンストラクタ
        public SystemSettingDataDownloadRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_FILE_SYSTEMSET.RequestCommandString,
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
                // SystemSettingDataUploadRequestCommand returns the same type, so both directions
                // share it.
                return typeof(WELVINIASystemSetting);
            }
        }
    }
}
