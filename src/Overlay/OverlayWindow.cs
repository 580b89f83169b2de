using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using App.FilePaths;
using NativeWindows;
using WindowMessages;

namespace Overlay
{
    /// <summary>
    /// A native window laid over a table window, created through NativeWindowMethods; its window
    /// procedure leaves every message to DefWindowProcW.
    /// </summary>
    internal class OverlayWindow : IDisposable
    {
        private const string ClassName = "OverlayWindow";

        /// <summary>
        /// Static so the procedure handed to native code lives as long as the registered class.
        /// </summary>
        private static readonly OverlayState WindowProcedure = NativeWindowMethods.DefWindowProcW;
        private static bool classRegistered;

        private IntPtr handle;

        public OverlayWindow(string debugFileName, string title, IntPtr parent, uint style, uint exStyle, Point location, Size size)
        {
            var instance = Marshal.GetHINSTANCE(typeof(OverlayWindow).Module);
            if (!classRegistered)
            {
                var windowClass = new NativeWindowMethods.WindowClass
                {
                    WindowProc = Marshal.GetFunctionPointerForDelegate(WindowProcedure),
                    Instance = instance,
                    ClassName = ClassName,
                };
                classRegistered = NativeWindowMethods.RegisterClassW(ref windowClass) != 0;
            }

            handle = NativeWindowMethods.CreateWindowExW(exStyle, ClassName, title, style, location.X, location.Y, size.Width, size.Height, parent, IntPtr.Zero, instance, IntPtr.Zero);
            if (handle == IntPtr.Zero)
            {
                // A failed creation is noted in the overlay's debug file in the log folder.
                var error = Marshal.GetLastWin32Error();
                File.AppendAllText(Path.Combine("Logs", debugFileName), $"{DateTime.Now:s} {title}: CreateWindowExW error {error}{Environment.NewLine}");
            }
        }

        public IntPtr Handle()
        {
            return handle;
        }

        public OverlayState GetState()
        {
            return WindowProcedure;
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                NativeWindowMethods.DestroyWindow(handle);
                handle = IntPtr.Zero;
            }
        }
    }
}
