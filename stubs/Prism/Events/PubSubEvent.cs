// Stand-in for Prism.Events.PubSubEvent<TPayload> (Prism is not served): synchronous publish to the
// subscribers.

using System;
using System.Collections.Generic;

namespace Prism.Events
{
    /// <summary>
    /// An event with a payload; Publish calls every subscriber on the publishing thread.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Action<TPayload>> subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (subscribers)
            {
                subscribers.Add(action);
            }
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] current;
            lock (subscribers)
            {
                current = subscribers.ToArray();
            }

            foreach (Action<TPayload> action in current)
            {
                action(payload);
            }
        }
    }
}
