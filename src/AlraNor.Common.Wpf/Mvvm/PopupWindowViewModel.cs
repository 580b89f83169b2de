using System;

namespace AlraNor.Common.Wpf.Mvvm
{
    /// <summary>
    /// Base of the popup view models: Configure prepares the popup with what it was opened with,
    /// Initialized says it is ready to be shown, Closed asks its window to close.
    /// </summary>
    public class PopupWindowViewModel : ViewModelBase
    {
        public event EventHandler Initialized;

        public event EventHandler Closed;

        public virtual void Configure(object viewModelInfo)
        {
            OnInitialized();
        }

        protected void OnInitialized()
        {
            Initialized?.Invoke(this, EventArgs.Empty);
        }

        protected void OnClosed()
        {
            Closed?.Invoke(this, EventArgs.Empty);
        }
    }
}
