namespace Logging
{
    /// <summary>
    /// Where the log lines go.
    /// </summary>
    internal interface ILogWriter
    {
        void Write(string line);
    }
}
