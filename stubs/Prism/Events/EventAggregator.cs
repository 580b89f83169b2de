// Stand-in for Prism.Events.EventAggregator (Prism is not served).

using System;
using System.Collections.Generic;

namespace Prism.Events
{
    /// <summary>
    /// Keeps one instance per event type, created on first request.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out EventBase existing))
                {
                    existing = new TEventType();
                    events[typeof(TEventType)] = existing;
                }

                return (TEventType)existing;
            }
        }
    }
}
