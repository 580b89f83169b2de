using System;

namespace AlraNor.ViewModels
{
    /// <summary>
    /// View model of the database selection popup.
    /// </summary>
    public interface IDBSelectionViewModel
    {
        event EventHandler Initialized;
    }
}
