using System;

namespace WarningMessages
{
    /// <summary>
    /// A warning text and the table window it concerns.
    /// </summary>
    internal class WarningMessage
    {
        public WarningMessage(string message, IntPtr windowHandle)
        {
            Message = message;
            WindowHandle = windowHandle;
        }

        public string Message { get; }

        public IntPtr WindowHandle { get; }
    }
}
