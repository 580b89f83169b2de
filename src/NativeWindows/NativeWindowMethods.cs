/*
 * Declares user32 P/Invoke bindings for building a native window: register a window class, create
 * a window of that class by name, hand messages to the default procedure, and destroy the window.
 */
using System;
using System.Runtime.InteropServices;


namespace NativeWindows {
	internal static class NativeWindowMethods {
		/// <summary>
		/// Sequential layout and this exact field order must match WNDCLASSW for RegisterClassW to
		/// read the struct; both strings are marshalled as UTF-16 pointers.
		/// </summary>
		[StructLayout (LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct WindowClass {
			public uint Style;
			public IntPtr WindowProc;
			public int ClassExtraBytes;
			public int WindowExtraBytes;
			public IntPtr Instance;
			public IntPtr Icon;
			public IntPtr Cursor;
			public IntPtr Background;
			[MarshalAs (UnmanagedType.LPWStr)]
			public string MenuName;
			[MarshalAs (UnmanagedType.LPWStr)]
			public string ClassName;
		}

		/// <summary>
		/// Returns a class atom, or zero on failure; SetLastError lets Marshal.GetLastWin32Error
		/// report the cause.
		/// </summary>
		[DllImport ("user32.dll", EntryPoint = "RegisterClassW", SetLastError = true)]
		public static extern ushort RegisterClassW ([In] ref NativeWindowMethods.WindowClass windowClass);

		[DllImport ("user32.dll", EntryPoint = "CreateWindowExW", SetLastError = true)]
		public static extern IntPtr CreateWindowExW (uint exStyle, [MarshalAs (UnmanagedType.LPWStr)] string className, [MarshalAs (UnmanagedType.LPWStr)] string windowName, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

		[DllImport ("user32.dll", EntryPoint = "DefWindowProcW", SetLastError = true)]
		public static extern IntPtr DefWindowProcW (IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

		[DllImport ("user32.dll", EntryPoint = "DestroyWindow", SetLastError = true)]
		public static extern bool DestroyWindow (IntPtr hWnd);
	}
}
