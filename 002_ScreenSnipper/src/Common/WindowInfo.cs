/*
 * What Win32.GetWindowInfo returns: user32's WINDOWINFO for one window, with the window's outer
 * rectangle (rcWindow) and its client area (rcClient) in screen pixels.
 */
using System.Runtime.InteropServices;

namespace ScreenSnipper.Common
{
    public class WindowInfo
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWINFO
        {
            public uint cbSize;
            public RECT rcWindow;
            public RECT rcClient;
            public uint dwStyle;
            public uint dwExStyle;
            public uint dwWindowStatus;
            public uint cxWindowBorders;
            public uint cyWindowBorders;
            public ushort atomWindowType;
            public ushort wCreatorVersion;
        }

        public WINDOWINFO WndInfo;
    }
}
