using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request.Download
{
    /// <summary>
    /// 当日プログラムデータ読出し要求コマンドクラスです。
    /// </summary>
    public class TodayProgramDownloadRequestCommand : DownloadRequestCommand
    {
        // コンストラクタ
        public TodayProgramDownloadRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_FILE_PRGTODAYDATA.RequestCommandString,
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
                // Replacing today's program goes through a different command string and expects
                // WELVINIAChangeTodayProgramSetting, so that type does not apply here.
                return typeof(WELVINIATodayProgramSetting);
            }
        }
    }
}
