namespace WELVINIA.Framework.Network.Domain.Constant
{
    public enum CommandAction
    {
        Upload,
        Download,
        None
    }
}
