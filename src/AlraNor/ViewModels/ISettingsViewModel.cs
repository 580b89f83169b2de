namespace AlraNor.ViewModels
{
    using System;

    /// <summary>
    /// View model of the settings popup, as its view sees it.
    /// </summary>
    public interface ISettingsViewModel
    {
        event EventHandler Initialized;
    }
}
