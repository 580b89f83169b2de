using FileLogging;

namespace AlraNor.Common.Log
{
    /// <summary>
    /// The application's logger, writing to the log file.
    /// </summary>
    internal static class LogProvider
    {
        public static Logger Log { get; } = new Logger(new FileLogWriter());
    }
}
