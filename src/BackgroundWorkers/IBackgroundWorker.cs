namespace BackgroundWorkers
{
    /// <summary>
    /// Marks a background worker.
    /// </summary>
    internal interface IBackgroundWorker
    {
    }
}
