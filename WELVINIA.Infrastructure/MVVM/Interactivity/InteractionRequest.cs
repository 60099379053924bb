using System;

namespace WELVINIA.Infrastructure.MVVM.Interactivity
{
    /// <summary>
    /// Lets a view model ask its view for an interaction (e.g. to show a popup) without knowing the view.
    /// </summary>
    public class InteractionRequest<T> : IInteractionRequest where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        /// <summary>
        /// Raises the request with the given context.
        /// </summary>
        public void Raise(T context)
        {
            EventHandler<InteractionRequestedEventArgs> handler = this.Raised;
            if (handler != null)
            {
                handler(this, new InteractionRequestedEventArgs(context));
            }
        }
    }
}
