/*
 * A Prism notification whose Content is an ApplicationInfo, the object type
 * UpdateViewModel.Configure expects, paired with a localized updater page title.
 */
using Prism.Interactivity.InteractionRequest;
using AlraNor.Common.Resources;
using AlraNor.Updater.Core;

namespace Notifications
{
    #region UpdateNotification

    class UpdateNotification : INotification
    {
        public object Content { get; set; }
        public string Title { get; set; }

        public UpdateNotification(ApplicationInfo application)
        {
            this.Title = CommonResourceManager.Instance.GetResourceString("DisplayUpdaterPageTitle");
            this.Content = application;
        }
    }
    #endregion UpdateNotification
}
