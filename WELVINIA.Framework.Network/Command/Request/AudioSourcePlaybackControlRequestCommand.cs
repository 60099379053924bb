/*
 * Request that starts or stops playback of one audio source, sent with a packed
 * WELVINIAControlPlaybackStatusSetting as its body. Its log formatter turns a logged record into
 * the command name, a label for the source and, on success, the play or stop action.
 */
using System;

using WELVINIA.Framework.Network.Domain;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;

using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Utilities;

namespace WELVINIA.Framework.Network.Command.Request
{
    /// <summary>
    /// Send signal to start/stop audio playback
    /// </summary>
    public class AudioSourcePlaybackControlRequestCommand : RequestCommand
    {
        #region コンストラクタ
        /// <summary>
        /// Constructor
        /// </summary>
        public AudioSourcePlaybackControlRequestCommand()
            : base()
        {
            RequestHeader header = (RequestHeader)this.Header;
            header.Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_CHG_CHGSOUND.RequestCommandString, 32);
            // With HasData set, Construct throws ArgumentNullException when no setting is given,
            // and otherwise copies the packed setting into Data.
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
                return typeof(WELVINIAControlPlaybackStatusSetting);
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
                // The record needs LOG_HEADER_LENGTH + 3 bytes, read as source type, source index
                // and play/stop flag; a shorter one gives null here and an empty string overall.
                CommandLogData logData = CommandLogData.PasteLNetworkLogData(binaryLogData, 3);

                if (logData != null)
                {
                    returnLogStr = logData.CommandString + Environment.NewLine;
                    returnLogStr += "再生音源データ ";

                    byte audioType = logData.Parameter[0];
                    byte audioIndex = logData.Parameter[1];

                    // Types map to labels: 1 gives MSG with three digits (index 7 prints MSG007),
                    // 2 gives LIST with two digits (LIST07), and 3 and 4 give ORG and SD without
                    // padding (SD7). Any other type adds no label.
                    if (audioType == 1)
                    {
                        returnLogStr += string.Format("MSG{0:d3}", audioIndex);
                    }
                    else if (audioType == 4)
                    {
                        returnLogStr += string.Format("SD{0:d}", audioIndex);
                    }
                    else if (audioType == 3)
                    {
                        returnLogStr += string.Format("ORG{0:d}", audioIndex);
                    }
                    else if (audioType == 2)
                    {
                        returnLogStr += string.Format("LIST{0:d2}", audioIndex);
                    }

                    if (logData.ReturnCode == 0)
                    {
                        // The action is appended only for return code 0: flag 0 reads as 再生, and
                        // any other value as 停止.
                        returnLogStr += "\u008D再生制御 " + (logData.Parameter[2] == 0 ? "再生" : "停止");
                    }
                }
            }

            return returnLogStr;
        }
        #endregion
    }
}
