// Stand-in for Prism.Interactivity.InteractionRequest.InteractionRequest<T> (Prism is not served).

using System;

namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// Lets a view model ask its view to show a notification. Raise calls the Raised handlers
    /// synchronously, so a dialog shown by a handler has run its actions when Raise returns.
    /// </summary>
    public class InteractionRequest<T> where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            Raised?.Invoke(this, new InteractionRequestedEventArgs(context));
        }
    }
}
