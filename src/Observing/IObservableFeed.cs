namespace Observing
{
    /// <summary>
    /// Keeps the program's background workers, hands them out, and starts and stops them.
    /// </summary>
    internal interface IObservableFeed
    {
        /// <summary>
        /// Returns the worker kept for T, or the default of T if none is kept.
        /// </summary>
        T Fetch<T>();

        /// <summary>
        /// Resolves T from the container and keeps that instance.
        /// </summary>
        void Add<T>();

        /// <summary>
        /// True once the workers were started and then stopped.
        /// </summary>
        bool IsPaused();

        /// <summary>
        /// Disposes the kept workers and forgets them.
        /// </summary>
        void Reset();

        /// <summary>
        /// Starts every kept worker.
        /// </summary>
        void Start();

        /// <summary>
        /// Asks every kept worker to stop; it does not wait for them to end.
        /// </summary>
        void Stop();
    }
}
