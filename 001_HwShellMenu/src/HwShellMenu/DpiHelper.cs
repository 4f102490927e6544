/*
 * Reports the effective DPI of the monitor containing or nearest to the point (1,1), and falls
 * back to the system DPI when no monitor handle comes back. Named constants give the DPI of the
 * common scaling steps, so callers can compare the result against them.
 */
namespace HwShellMenu
{
    using System;
    using System.Runtime.InteropServices;

    public class DpiHelper
    {
        #region Dpi对照表

        /// <summary>
        /// Each value is 96 times the scaling factor; for example, 125% gives 96 × 1.25 = 120, and
        /// 250% gives 240.
        /// </summary>
        public const int DPI_100 = 96;
        public const int DPI_125 = 120;
        public const int DPI_150 = 144;
        public const int DPI_175 = 168;
        public const int DPI_200 = 192;
        public const int DPI_225 = 216;
        public const int DPI_250 = 240;
        #endregion

        #region Windows API 用于获取DPI

        [DllImport("User32.dll")]
        private static extern int GetDpiForSystem();  //Windows10获取DPI的函数

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromPoint(POINTSTRUCT pt, int flags);

        [DllImport("Shcore.dll")]
        static extern IntPtr GetDpiForMonitor([In] IntPtr hmonitor, [In] int dpiType, out int dpiX, out int dpiY);

        private const int MONITOR_DEFAULTTONEAREST = 0x00000002;
        private const int MDT_EFFECTIVE_DPI = 0;

        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        public DpiHelper()
        {
            ScreenX = 1;
            ScreenY = 1;
        }

        /// <summary>
        /// 屏幕水平DPI
        /// </summary>
        public int ScreenX { get; set; }

        /// <summary>
        /// 屏幕垂直DPI
        /// </summary>
        public int ScreenY { get; set; }

        public int GetDPI()
        {
            // MONITOR_DEFAULTTONEAREST makes the lookup return the nearest monitor when none
            // contains the point, so a zero handle is the only case that reaches GetDpiForSystem.
            IntPtr monitorFromPoint = MonitorFromPoint(new POINTSTRUCT(1, 1), MONITOR_DEFAULTTONEAREST);
            if ((int)monitorFromPoint == 0)
            {
                return GetDpiForSystem();
            }
            int dpiX;
            int dpiY;
            // Only the horizontal DPI is returned; dpiY is filled but discarded.
            GetDpiForMonitor(monitorFromPoint, MDT_EFFECTIVE_DPI, out dpiX, out dpiY);
            return dpiX;
        }

        public struct POINTSTRUCT
        {
            public int x;
            public int y;
            public POINTSTRUCT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }
    }
}
