using ReactiveUI;

namespace AlraNor.Common.Wpf.Mvvm
{
    /// <summary>
    /// Base of the view models: a ReactiveUI object, so properties raise change notifications
    /// through RaiseAndSetIfChanged.
    /// </summary>
    public class ViewModelBase : ReactiveObject
    {
    }
}
