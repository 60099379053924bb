using WELVINIA.Infrastructure.Utilities;

using WELVINIA.Framework.Network.Domain;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;

namespace WELVINIA.Framework.Network.Command
{
    /// <summary>
    /// A abstract class of create class
    /// </summary>
    public abstract class AbstractCommandFactory
    {
        /// <summary>
        /// Create command of Request/Response related to the commandString
        /// </summary>
        /// <param name="commandString">指定されている通信コマンド</param>
        /// <param name="action">動作</param>
        /// <returns></returns>
        public abstract WELVINIACommandBase CreateCommand(string commandString, CommandAction action);
    }
}
