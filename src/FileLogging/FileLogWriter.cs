using System;
using System.IO;
using Logging;

namespace FileLogging
{
    /// <summary>
    /// Appends log lines to one file a day in the log directory.
    /// </summary>
    internal class FileLogWriter : ILogWriter
    {
        private static readonly object Sync = new object();

        public void Write(string line)
        {
            lock (Sync)
            {
                string directory = "Logs";
                Directory.CreateDirectory(directory);
                File.AppendAllText(Path.Combine(directory, DateTime.Now.ToString("yyyyMMdd") + ".log"), line + Environment.NewLine);
            }
        }
    }
}
