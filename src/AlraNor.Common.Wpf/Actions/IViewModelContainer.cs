namespace AlraNor.Common.Wpf.Actions
{
    /// <summary>
    /// A view that the popup mechanism can open; views are registered under this type by name.
    /// </summary>
    public interface IViewModelContainer
    {
    }

    /// <summary>
    /// A view with its view model, which the popup mechanism configures before showing the view.
    /// </summary>
    public interface IViewModelContainer<out T> : IViewModelContainer
    {
        T ViewModel { get; }
    }
}
