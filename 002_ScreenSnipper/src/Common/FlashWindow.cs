/*
 * P/Invoke declarations for the user32 function FlashWindowEx, which flashes a window's caption or
 * taskbar button as set out in a FLASHWINFO structure.
 */
using System;
using System.Runtime.InteropServices;


namespace ScreenSnipper.Common
{
    public class FlashWindow
    {
        public struct FLASHWINFO
        {
            /// <summary>
            /// Callers must set cbSize to the marshalled size of the structure, for example
            /// Marshal.SizeOf(typeof(FLASHWINFO)), before calling FlashWindowEx.
            /// </summary>
            public UInt32 cbSize;
            public IntPtr hwnd;
            public UInt32 dwFlags;
            public UInt32 uCount;
            public UInt32 dwTimeout;
        }


        public enum flashType : uint
        {
            FLASHW_STOP = 0,
            FALSHW_CAPTION = 1,
            FLASHW_TRAY = 2,
            FLASHW_ALL = 3,
            /// <summary>
            /// 4 and 12 are the values Win32 defines for FLASHW_TIMER and FLASHW_TIMERNOFG; the
            /// members named FLASHW_TIMER (6) and FLASHW_TIMERNOFG (14) here add the tray bit 2 to
            /// those values.
            /// </summary>
            FLASHW_PARAM1 = 4,
            FLASHW_PARAM2 = 12,
            FLASHW_TIMER = 6,
            FLASHW_TIMERNOFG = 14
        }

        [DllImport("user32")]
        public static extern bool FlashWindowEx(ref FLASHWINFO pwfi);
    }
}
