/*
 * Verifies a file through the Windows WinVerifyTrust API and reports whether the returned status
 * equals a caller-supplied expected result.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using WinTrust;

namespace Security.Verification
{
    internal sealed class TrustVerifier
    {
        /// <summary>
        /// Passed as the window handle; WinVerifyTrust treats -1 as no interactive user, so no UI
        /// is shown.
        /// </summary>
        private static readonly IntPtr noUiWindowHandle;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private TrustVerifier()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool VerifyFileTrust(string filePath, TrustResult expectedResult)
        {
            WinTrustFileInfo fileInfo = new WinTrustFileInfo(filePath);
            // The Guid constructor throws FormatException if the table string is not a valid GUID.
            Guid actionId = new Guid(TrustStrings.GetString(72));
            // Only an exact match yields true; any other status, including a different success
            // code, yields false.
            return WinVerifyTrust(noUiWindowHandle, actionId, fileInfo) == expectedResult;
        }

        [DllImport("wintrust.dll", EntryPoint="WinVerifyTrust", CharSet=CharSet.Unicode, ExactSpelling=true)]
        private static extern TrustResult WinVerifyTrust([In] IntPtr windowHandle, [MarshalAs(UnmanagedType.LPStruct), In] Guid actionId, [In] WinTrustFileInfo fileInfo);

        [MethodImpl(MethodImplOptions.NoInlining)]
        static TrustVerifier()
        {
            noUiWindowHandle = new IntPtr(-1);
        }
    }
}
