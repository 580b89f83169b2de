using System.Runtime.InteropServices;

namespace AlraNor.Common.WinApi
{
    /// <summary>
    /// Native RECT: edges in pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
