/*
 * Names the three actions a command can carry; each alias below shares the value of one of them,
 * so it compares equal to that action and Enum.ToString may print either name.
 */
namespace WELVINIA.Framework.Network.Domain.Constant
{
    public enum CommandAction
    {
        Upload,
        Download,
        None,
        // other names the App writes for the same actions
        SEND = Upload, Set = Upload, SET = Upload, WRITE = Upload, FILE_PUT_DATA = Upload, WELVINIA_COMMAND_ACTION_SET = Upload,
        ACTION_GET = Download, RESPONSE = Download, GET = Download, READ = Download, FILE_GET_DATA = Download, WELVINIA_COMMAND_ACTION_GET = Download,
        ACTION_ACK = None, REQUEST = None, EXECUTE = None, Get = None, UPLOAD = None
    }
}
