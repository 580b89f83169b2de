/*
 * Splits a Windows command-line string into arguments using the shell's own parsing rules, copying
 * each native string into a managed array before the native block is released in a finally block.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using NativeMessages;

namespace Interop
{
    [SuppressUnmanagedCodeSecurity]
    internal static class CommandLineParser
    {
        [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
        private static extern IntPtr CommandLineToArgvW([MarshalAs(UnmanagedType.LPWStr)] string commandLine, out int argumentCount);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern IntPtr LocalFree(IntPtr memory);

        public static string[] SplitCommandLine(string commandLine)
        {
            IntPtr argv = IntPtr.Zero;

            try
            {
                int argumentCount = 0;
                // Returns one native block holding argumentCount pointers to wide strings; the
                // finally block releases that block after the copy.
                argv = CommandLineToArgvW(commandLine, out argumentCount);

                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                string[] arguments = new string[argumentCount];

                for (int i = 0; i < argumentCount; i++)
                {
                    // Pointer slots follow each other, so on a 64-bit process the third argument's
                    // pointer is read at offset 2 * 8 = 16.
                    IntPtr argument = Marshal.ReadIntPtr(argv, i * IntPtr.Size);
                    // Copies the native text into a managed string, so nothing in the returned
                    // array points into the block freed below.
                    arguments[i] = Marshal.PtrToStringUni(argument);
                }

                return arguments;
            }
            finally
            {
                LocalFree(argv);
            }
        }

        public delegate IntPtr WindowMessageHandler(WindowMessage uMsg, IntPtr wParam, IntPtr lParam, out bool handled);
    }
}
