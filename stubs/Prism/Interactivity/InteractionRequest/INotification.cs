// Stand-in for Prism.Interactivity.InteractionRequest.INotification (Prism is not served).

namespace Prism.Interactivity.InteractionRequest
{
    /// <summary>
    /// A notification shown to the user through an interaction request.
    /// </summary>
    public interface INotification
    {
        string Title { get; set; }

        object Content { get; set; }
    }
}
