using System;
using System.Runtime.InteropServices;

namespace WinTrust
{
    /// <summary>
    /// WINTRUST_FILE_INFO: the file that WinVerifyTrust checks.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal class WinTrustFileInfo
    {
        private readonly uint structSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
        private readonly string filePath;
        private readonly IntPtr fileHandle = IntPtr.Zero;
        private readonly IntPtr knownSubject = IntPtr.Zero;

        public WinTrustFileInfo(string filePath)
        {
            this.filePath = filePath;
        }
    }
}
