// Stand-in for Prism.Interactivity.InteractionRequest.InteractionRequestedEventArgs (Prism is not
// served): carries the raised notification to the view that shows it.

using System;

namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// Arguments of InteractionRequest.Raised.
    /// </summary>
    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(INotification context)
        {
            Context = context;
        }

        public INotification Context { get; }
    }
}
