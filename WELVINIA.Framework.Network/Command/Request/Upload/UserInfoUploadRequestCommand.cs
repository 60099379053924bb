/*
 * Describes the user-information upload request. The constructor writes the WELVINIA_EQU_USERINFO
 * request string into the request header, and ExpectedSettingType names WELVINIAUserInfoSetting.
 * The download request uses the same string, but this class has a different base and does not
 * clear HasData.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request.Upload
{
    /// <summary>
    /// 装置ユーザ情報アップロードリクエスト電文のクラスです。
    /// </summary>
    public class UserInfoUploadRequestCommand : UploadRequestCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public UserInfoUploadRequestCommand()
        {
            ((RequestHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_EQU_USERINFO.RequestCommandString, 32);
        }

        /// <summary>
        /// データ部に格納できるクラスの型を取得します。
        /// </summary>
        /// <returns>データ部に格納できるクラスの型</returns>
        public override Type ExpectedSettingType
        {
            // Both user-info requests name this type, so the type alone does not tell upload from
            // download.
            get { return typeof(WELVINIAUserInfoSetting); }
        }
    }
}
