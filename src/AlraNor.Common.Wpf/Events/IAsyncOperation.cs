namespace AlraNor.Common.Wpf.Events
{
    /// <summary>
    /// An operation that runs in the background; IPendingTask exposes one.
    /// </summary>
    public interface IAsyncOperation
    {
    }
}
