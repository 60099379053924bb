/*
 * Builds the output-volume-curve read request and renders its log record. The constructor sets the
 * WELVINIA_EQU_VOLUMESET request string as the header command. On return code zero the log shows
 * the first parameter byte as the volume, then an attenuation line chosen from the second byte.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request.Download
{
    /// <summary>
    /// 設定値(出力音量カーブ)読出し要求コマンドクラスです。
    /// </summary>
    public class VolumeDownloadRequestCommand : DownloadRequestCommand
    {
        // コンストラクタ
        public VolumeDownloadRequestCommand()
            : base()
        {
            ((RequestHeader)this.Header).Command = ByteConverter.ConvertStringToByteArray(
                CommandPairs.WELVINIA_EQU_VOLUMESET.RequestCommandString,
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
                return typeof(WELVINIAVolumeDownloadSetting);
            }
        }

        /// <summary>
        /// ログデータ一覧画面上に表示するログの内容を生成する。
        /// </summary>
        /// <returns>コマンドログの内容</returns>
        public override string GetLogStringFromBinraryData(byte[] binaryLogData)
        {
            string logString = "";

            // Records under 27 bytes are skipped and give the empty string.
            if (binaryLogData.Length >= 27)
            {
                // The argument 2 matches the two Parameter bytes used below.
                CommandLogData logData = CommandLogData.PasteLNetworkLogData(binaryLogData, 2);

                if (logData != null)
                {
                    logString = logData.CommandString + System.Environment.NewLine;
                    if (logData.ReturnCode == 0)
                    {
                        // The first byte is printed in decimal after its label, followed by a
                        // newline.
                        logString += "\u008F出力音量 " + logData.Parameter[0] + System.Environment.NewLine;
                        // A second byte of zero leaves out the attenuation line entirely.
                        if (logData.Parameter[1] > 0)
                        {
                            logString += "減衰量 ";
                            // Values 1 to 4 map to -5, -10, -20 and -30 dB, so 3 appends "-20dB".
                            // The switch has no default, so a value above 4 leaves the "減衰量 "
                            // label with nothing after it.
                            switch (logData.Parameter[1])
                            {
                                case 1: logString += "-5dB"; break;
                                case 2: logString += "-10dB"; break;
                                case 3: logString += "-20dB"; break;
                                case 4: logString += "-30dB"; break;
                            }
                        }
                    }
                }
            }

            return logString;
        }
    }
}
