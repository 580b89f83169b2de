using Prism.Interactivity.InteractionRequest;

namespace AlraNor.ViewModels
{
    /// <summary>
    /// Notification raised for a MessageDialog; Content carries the dialog itself, so the popup
    /// can show it and run the action of the chosen answer.
    /// </summary>
    public class DialogNotification : INotification
    {
        public DialogNotification(MessageDialog dialog)
        {
            this.Title = dialog.Title;
            this.Content = dialog;
        }

        public string Title { get; set; }

        public object Content { get; set; }
    }
}
