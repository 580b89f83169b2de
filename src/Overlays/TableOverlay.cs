using System;
using AlraNor.Common.Resources;
using Microsoft.Practices.ServiceLocation;
using OverlayTypes;
using WarningMessages;
using WarningEvents;

namespace Overlays
{
    /// <summary>
    /// The text importer whose warnings on the table window can be switched off in the settings.
    /// </summary>
    internal class TableOverlay : OverlayBase
    {
        /// <summary>
        /// On unless the settings disable warnings; settings that do not load leave it on.
        /// </summary>
        protected virtual bool IsEnabled()
        {
            var settings = ServiceLocator.Current.GetInstance<ISettingsStore>().GetSettings();
            return settings == null || !settings.DisableWarnings;
        }

        public override void PostKey(string message, IntPtr pokerWindowIntPtr)
        {
            if (!IsEnabled())
                return;

            eventAggregator.GetEvent<WarningEvent>()
                .Publish(new WarningMessage(CommonResourceManager.Instance.GetResourceString(message), pokerWindowIntPtr));
        }
    }
}
