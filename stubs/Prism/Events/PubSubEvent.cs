// Stand-in for Prism.Events.PubSubEvent<TPayload> (Prism is not served): the members the program
// calls. No part of the program subscribes, so a publish reaches no one.

namespace Prism.Events
{
    /// <summary>
    /// An event with a payload, published through the event aggregator.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        public void Publish(TPayload payload)
        {
        }
    }
}
