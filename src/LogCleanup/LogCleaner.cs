using System;
using System.IO;

namespace LogCleanup
{
    /// <summary>
    /// Removes old log files at startup.
    /// </summary>
    internal static class LogCleaner
    {
        /// <summary>
        /// Log files last written longer ago than this are deleted.
        /// </summary>
        private static readonly TimeSpan MaxAge = TimeSpan.FromDays(30);

        public static void CleanOldLogs()
        {
            string directory = "Logs";
            if (!Directory.Exists(directory))
            {
                return;
            }

            foreach (string file in Directory.GetFiles(directory, "*.log"))
            {
                if (DateTime.Now - File.GetLastWriteTime(file) > MaxAge)
                {
                    File.Delete(file);
                }
            }
        }
    }
}
