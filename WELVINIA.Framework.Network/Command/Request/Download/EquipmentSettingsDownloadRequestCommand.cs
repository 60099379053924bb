/*
 * Download request for equipment settings, with request class 1 and the command name padded to 32
 * bytes. HasData remains false, so Construct writes SizeOfData 0 and no body, and
 * IsCorrectInputSetting never compares against WELVINIAEquipmentDownloadSetting.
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
    /// Send Equipment Setting Data to the Remote Device
    /// </summary>
    public class EquipmentSettingsDownloadRequestCommand:DownloadRequestCommand
    {
        #region コンストラクタ

        /// <summary>
        /// Constructor
        /// </summary>
        public EquipmentSettingsDownloadRequestCommand():base()
        {
            RequestHeader header = (RequestHeader)this.Header;
            header.Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_EQU_SET.RequestCommandString, 32);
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
                return typeof(WELVINIAEquipmentDownloadSetting);
            }
        }

        #endregion
    }
}
