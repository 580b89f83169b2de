namespace AlraNor.ViewModels
{
    using System;

    /// <summary>
    /// View model of the registration popup, as its view sees it.
    /// </summary>
    public interface IRegistrationViewModel
    {
        event EventHandler Initialized;
    }
}
