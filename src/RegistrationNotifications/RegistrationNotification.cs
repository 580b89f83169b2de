using Prism.Interactivity.InteractionRequest;
using AlraNor.Common.Resources;

namespace RegistrationNotifications
{
    /// <summary>
    /// Asks the shell to open the registration popup. Content carries the flag given at creation.
    /// </summary>
    class RegistrationNotification : INotification
    {
        public object Content { get; set; }
        public string Title { get; set; }

        public RegistrationNotification(bool content)
        {
            this.Title = CommonResourceManager.Instance.GetResourceString("DisplayRegistrationPageTitle");
            this.Content = content;
        }
    }
}
