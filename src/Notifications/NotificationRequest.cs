/*
 * Prism notification whose Title starts as the localized LOC_MESSAGEBOX resource string; Content
 * and Title remain settable afterwards.
 */
using Prism.Interactivity.InteractionRequest;
using AlraNor.Common.Resources;

namespace Notifications
{
    internal class NotificationRequest : INotification
    {
        public NotificationRequest()
        {
            Title = CommonResourceManager.Instance.GetResourceString("LOC_MESSAGEBOX");
        }

        public object Content { get; set; }

        public string Title { get; set; }
    }
}
