using System;

namespace AlraNor.ViewModels
{
    /// <summary>
    /// View model of the message popup.
    /// </summary>
    public interface INotificationViewModel
    {
        event EventHandler Initialized;
    }
}
