/*
 * Builds the program-data read request. The constructor stores the WELVINIA_FILE_PRGDATA request
 * string, converted with a length of 32, as the header command. RequestCommandFactory creates this
 * class when it gets that string with the Download action.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request.Download
{
    /// <summary>
    /// プログラムデータ読出し要求コマンドクラスです。
    /// </summary>
    public class ProgramDataDownloadRequestCommand : DownloadRequestCommand
    {
        // コンストラクタ
        public ProgramDataDownloadRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_FILE_PRGDATA.RequestCommandString,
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
                // ProgramDataUploadRequestCommand returns the same type, so read and write use one
                // setting class.
                return typeof(WELVINIAProgramSetting);
            }
        }
    }
}
