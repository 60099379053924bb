/*
 * Serves as the base for download replies: its constructor turns HasData on, so Construct needs a
 * setting to pack.
 */
namespace WELVINIA.Framework.Network.Command.Response.Download
{
    /// <summary>
    /// ダウンロードレスポンスコマンドクラスです。
    /// </summary>
    public class DownloadResponseCommand : ResponseCommand
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public DownloadResponseCommand()
        {
            HasData = true;
        }
    }
}
