using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using Observing;
using ServiceContracts;

namespace Feeds
{
    /// <summary>
    /// Keeps one instance of each filtered worker, in the order they were filtered.
    /// </summary>
    internal class ObservableFeed : IObservableFeed
    {
        private readonly List<KeyValuePair<Type, object>> workers = new List<KeyValuePair<Type, object>>();
        private bool running;
        private bool paused;

        public T Fetch<T>()
        {
            lock (workers)
            {
                var kept = workers.FirstOrDefault(x => x.Key == typeof(T));
                return kept.Value is T worker ? worker : default(T);
            }
        }

        public void Add<T>()
        {
            var worker = ServiceLocator.Current.GetInstance<T>();
            lock (workers)
            {
                workers.Add(new KeyValuePair<Type, object>(typeof(T), worker));
            }
        }

        public bool IsPaused() => paused;

        public void Reset()
        {
            lock (workers)
            {
                foreach (var worker in workers.Select(x => x.Value).OfType<IDisposable>())
                {
                    worker.Dispose();
                }
                workers.Clear();
                running = false;
                paused = false;
            }
        }

        /// <summary>
        /// Workers start in reverse order, so the capture (filtered first) starts after the
        /// handlers it feeds.
        /// </summary>
        public void Start()
        {
            lock (workers)
            {
                foreach (var worker in Enumerable.Reverse(workers).Select(x => x.Value).OfType<IBackgroundService>())
                {
                    worker.Start();
                }
                running = true;
                paused = false;
            }
        }

        /// <summary>
        /// Workers stop in the order they were filtered, so the capture stops first.
        /// </summary>
        public void Stop()
        {
            lock (workers)
            {
                if (!running)
                {
                    return;
                }
                foreach (var worker in workers.Select(x => x.Value).OfType<IBackgroundService>())
                {
                    worker.Stop();
                }
                running = false;
                paused = true;
            }
        }
    }
}
