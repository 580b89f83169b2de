/*
 * Contract for a pending task: its async operation, change event, one-time flag and clearing.
 */
namespace Tasks.Pending
{
    internal interface IPendingTask
    {
        AlraNor.Common.Wpf.Events.IAsyncOperation Operation { get; }

        event System.EventHandler Changed;

        bool IsOneTime { get; }

        void Clear();
    }
}
