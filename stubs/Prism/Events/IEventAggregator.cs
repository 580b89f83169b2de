// Stand-in for Prism.Events.IEventAggregator (Prism is not served).

namespace Prism.Events
{
    /// <summary>
    /// Hands out one shared instance of each event type.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
