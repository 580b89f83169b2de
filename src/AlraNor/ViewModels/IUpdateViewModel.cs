using System;

namespace AlraNor.ViewModels
{
    /// <summary>
    /// The update popup's view model as its view sees it.
    /// </summary>
    public interface IUpdateViewModel
    {
        event EventHandler Initialized;
    }
}
