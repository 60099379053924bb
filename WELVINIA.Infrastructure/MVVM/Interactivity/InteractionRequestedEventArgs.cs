using System;

namespace WELVINIA.Infrastructure.MVVM.Interactivity
{
    /// <summary>
    /// Arguments of InteractionRequest.Raised: the context to show.
    /// </summary>
    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(INotification context)
        {
            this.Context = context;
        }

        public INotification Context { get; private set; }
    }
}
