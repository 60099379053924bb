namespace WELVINIA.Infrastructure.MVVM.Interactivity
{
    /// <summary>
    /// The context of an interaction request: a title and some content.
    /// </summary>
    public interface INotification
    {
        string Title { get; set; }

        object Content { get; set; }
    }
}
