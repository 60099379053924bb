/*
 * Base for download requests. It overwrites the class 2 set by RequestCommand with 1 and starts
 * with no body; subclasses set the command name and may turn HasData back on.
 */
using WELVINIA.Framework.Network.Domain.Header;

namespace WELVINIA.Framework.Network.Command.Request.Download
{
    /// <summary>
    /// 下り通信用リクエスト相関クラス
    /// </summary>
    public class DownloadRequestCommand : RequestCommand
    {
        #region コンストラクタ
        /// <summary>
        /// Constructor
        /// </summary>
        public DownloadRequestCommand()
            : base()
        {
            RequestHeader header = (RequestHeader)this.Header;
            header.RequestClass = 1;
            this.HasData = false;
        }

        #endregion
    }
}
