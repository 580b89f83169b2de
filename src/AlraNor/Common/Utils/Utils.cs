using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AlraNor.Common.Utils
{
    /// <summary>
    /// Error-code extraction from licence errors and process checks.
    /// </summary>
    internal static class Utils
    {
        private const string DataStart = "DATA ******";

        private const string DataEnd = "******";

        /// <summary>
        /// The "errorCode" values of the JSON blocks written as "DATA ******{...}******" in the
        /// exception's text (inner exceptions included). Blocks that are not JSON are skipped.
        /// </summary>
        public static IEnumerable<string> GetErrorCodes(Exception exception)
        {
            List<string> codes = new List<string>();
            string text = exception?.ToString() ?? string.Empty;
            int start = text.IndexOf(DataStart, StringComparison.Ordinal);
            while (start >= 0)
            {
                start += DataStart.Length;
                int end = text.IndexOf(DataEnd, start, StringComparison.Ordinal);
                if (end < 0)
                {
                    break;
                }

                try
                {
                    JToken code = JObject.Parse(text.Substring(start, end - start))["errorCode"];
                    if (code is JArray array)
                    {
                        codes.AddRange(array.Select(x => (string)x));
                    }
                    else if (code != null)
                    {
                        codes.Add((string)code);
                    }
                }
                catch (Newtonsoft.Json.JsonException)
                {
                }

                start = text.IndexOf(DataStart, end + DataEnd.Length, StringComparison.Ordinal);
            }

            return codes;
        }

        public static bool IsProcessRunning(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            foreach (Process process in processes)
            {
                process.Dispose();
            }

            return processes.Length > 0;
        }
    }
}
