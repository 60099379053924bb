/*
 * Download request that sends an audio source to the device. It uses request class 1, inherited
 * from DownloadRequestCommand, and a packed WELVINIASoundSourceDownloadSetting as its body. Its
 * log text follows the same pattern as the delete command: the command name, then the source label
 * on success.
 */
using System;

using WELVINIA.Framework.Network.Domain;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;

using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Utilities;

namespace WELVINIA.Framework.Network.Command.Request.Download
{
    /// <summary>
    /// Send audio file to server
    /// </summary>
    public class AudioSourceDownloadRequestCommand : DownloadRequestCommand
    {
         #region コンストラクタ
        /// <summary>
        /// Constructor
        /// </summary>
        public AudioSourceDownloadRequestCommand()
            : base()
        {
            RequestHeader header = (RequestHeader)this.Header;
            //指定されている通信コマンドのバイト配列を作ります。
            header.Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_SOUND_SOURCE.RequestCommandString, 32);
            // The base constructor runs first and sets HasData to false. This assignment turns the
            // body back on, so Construct requires a setting.
            this.HasData = true;
        }

        #endregion

        #region プロパティ
        

        /// <summary>
        /// Expected Setting Type parameter
        /// </summary>
        public override Type ExpectedSettingType
        {
            get
            {
                return typeof(WELVINIASoundSourceDownloadSetting);
            }
        }
        #endregion

        #region パブリックメソッド

        /// <summary>
        /// Convert log to string data formart for saving to file
        /// </summary>
        /// <param name="binaryLogData"></param>
        /// <returns></returns>
        public override string GetLogStringFromBinraryData(byte[] binaryLogData)
        {
            string returnLogStr = "";
            if (binaryLogData.Length >= CommandSetting.LOG_HEADER_LENGTH)
            {
                // Parameter bytes 0 and 1 are read as source type and index. For example, type 1
                // with index 12 prints MSG012, while types other than 1 and 4 add nothing after
                // the prefix.
                CommandLogData logData = CommandLogData.PasteLNetworkLogData(binaryLogData, 2);

                if (logData != null)
                {
                    returnLogStr = logData.CommandString + Environment.NewLine;

                    if (logData.ReturnCode == 0)
                    {
                        returnLogStr += "音源データ ";
                        byte audioType = logData.Parameter[0];
                        byte audioIndex = logData.Parameter[1];

                        if (audioType == 1)
                        {
                            returnLogStr += string.Format("MSG{0:d3}", audioIndex);
                        }
                        else if (audioType == 4)
                        {
                            returnLogStr += string.Format("SD{0:d}", audioIndex);
                        }
                    }
                }
            }

            return returnLogStr;
        }

        #endregion
    }
}
