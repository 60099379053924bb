/*
 * Base for the upload requests: its constructor runs before each subclass's, setting RequestClass
 * to zero and HasData to true.
 */
using WELVINIA.Framework.Network.Domain.Header;

namespace WELVINIA.Framework.Network.Command.Request.Upload
{
    /// <summary>
    /// アップロード要求コマンドクラスです。
    /// </summary>
    public class UploadRequestCommand : RequestCommand
    {
        public UploadRequestCommand()
        {
            RequestHeader header = (RequestHeader)this.Header;

            header.RequestClass = 0x0;

            HasData = true;
        }
    }
}
