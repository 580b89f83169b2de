namespace Components
{
    /// <summary>
    /// Marks a class that hosts a background worker.
    /// </summary>
    internal interface IWorkerHost
    {
    }
}
