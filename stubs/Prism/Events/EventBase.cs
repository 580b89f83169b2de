// Stand-in for Prism.Events.EventBase (Prism is not served).

namespace Prism.Events
{
    /// <summary>
    /// Base of the events kept by an event aggregator.
    /// </summary>
    public abstract class EventBase
    {
    }
}
