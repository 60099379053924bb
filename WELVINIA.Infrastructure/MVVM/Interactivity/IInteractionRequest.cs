using System;

namespace WELVINIA.Infrastructure.MVVM.Interactivity
{
    /// <summary>
    /// The view side of an interaction request: the view listens to Raised and shows the context.
    /// </summary>
    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }
}
