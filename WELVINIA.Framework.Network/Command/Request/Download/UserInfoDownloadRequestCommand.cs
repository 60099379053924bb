/*
 * Describes the user-information download request. The constructor writes the
 * WELVINIA_EQU_USERINFO request string into the request header and turns the data part off.
 * ExpectedSettingType names WELVINIAUserInfoSetting as the class tied to this telegram.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using System;

namespace WELVINIA.Framework.Network.Command.Request.Download
{
    /// <summary>
    /// ユーザ情報ダウンロードリクエスト電文のクラスです。
    /// </summary>
    public class UserInfoDownloadRequestCommand : DownloadRequestCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public UserInfoDownloadRequestCommand()
        {
            ((RequestHeader)Header).Command = ByteConverter.ConvertStringToByteArray(CommandPairs.WELVINIA_EQU_USERINFO.RequestCommandString, 32);
            // This runs after the DownloadRequestCommand constructor, so false replaces any
            // HasData value the base sets.
            HasData = false;
        }

        /// <summary>
        /// データ部に格納できるクラスの型を取得します。
        /// </summary>
        /// <returns>データ部に格納できるクラスの型</returns>
        public override Type ExpectedSettingType
        {
            get { return typeof(WELVINIAUserInfoSetting); }
        }
    }
}
