/*
 * Serves as the base for upload replies: its constructor turns HasData off, so Construct packs
 * nothing and needs no setting.
 */
namespace WELVINIA.Framework.Network.Command.Response.Upload
{
    /// <summary>
    /// アップロードレスポンスコマンドクラスです。
    /// </summary>
    public class UploadResponseCommand : ResponseCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public UploadResponseCommand()
        {
            HasData = false;
        }
    }
}
