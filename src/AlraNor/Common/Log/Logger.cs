using System;
using System.Threading;
using Logging;

namespace AlraNor.Common.Log
{
    /// <summary>
    /// Writes timestamped lines with a level, the source (the caller or its type) and, for errors,
    /// the exception.
    /// </summary>
    internal class Logger
    {
        private readonly ILogWriter writer;

        public Logger(ILogWriter writer)
        {
            this.writer = writer;
        }

        public void Info(string message) => Write("INFO", null, message, null);

        public void Info(object source, string message) => Write("INFO", source, message, null);

        public void Warn(string message) => Write("WARN", null, message, null);

        public void Warn(object source, string message) => Write("WARN", source, message, null);

        public void Error(string message) => Write("ERROR", null, message, null);

        public void Error(string message, Exception exception) => Write("ERROR", null, message, exception);

        public void Error(object source, string message) => Write("ERROR", source, message, null);

        /// <summary>
        /// The message is null, so the line ends after the dash and only the exception text
        /// follows.
        /// </summary>
        public void Error(object source, Exception exception) => Write("ERROR", source, null, exception);

        public void Error(object source, string message, Exception exception) => Write("ERROR", source, message, exception);

        private void Write(string level, object source, string message, Exception exception)
        {
            // A Type source logs its own name, not that of the Type object; any other source logs
            // its runtime type. The name carries a trailing space.
            string sourceName = source == null ? string.Empty : ((source as Type) ?? source.GetType()).FullName + " ";
            // Local time to the millisecond; the managed thread id tells apart lines written by
            // concurrent threads.
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{Thread.CurrentThread.ManagedThreadId}] {level} {sourceName}- {message}";
            if (exception != null)
            {
                // Exception.ToString adds the stack trace and inner exceptions on the following
                // lines.
                line += Environment.NewLine + exception;
            }

            // A failing log write must not break the caller.
            try
            {
                writer.Write(line);
            }
            catch (Exception)
            {
            }
        }
    }
}
