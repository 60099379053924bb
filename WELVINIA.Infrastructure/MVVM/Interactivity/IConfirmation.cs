namespace WELVINIA.Infrastructure.MVVM.Interactivity
{
    /// <summary>
    /// An interaction request context that the user confirms or not.
    /// </summary>
    public interface IConfirmation : INotification
    {
        bool Confirmed { get; set; }
    }
}
