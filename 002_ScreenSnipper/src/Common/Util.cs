/*
 * Program-wide helpers: log4net set-up, the interface language (the one the context menu of 001
 * shows, through its LocalizationResourceHelper), whether a touch screen is present, the first-use
 * flags of the hints (kept under HKCU\ConstVar.MessageTipItem, 0 once a hint was seen), cutting a
 * polygon out of the screen capture, and opening a saved capture.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Input;
using log4net;
using log4net.Appender;
using log4net.Layout;
using Microsoft.Win32;

namespace ScreenSnipper.Common
{
    public class Util
    {
        private const string LOG_FILE = @"C:\ProgramData\Comms\PCManager\log\ScreenSnipper.log";

        public static void InitCpluLogger()
        {
            PatternLayout layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
            layout.ActivateOptions();
            FileAppender appender = new FileAppender
            {
                File = LOG_FILE,
                AppendToFile = true,
                Layout = layout,
            };
            appender.ActivateOptions();
            log4net.Config.BasicConfigurator.Configure(appender);
        }

        public static string GetCurrentLanguage()
        {
            return HwShellMenu.Localization.LocalizationResourceHelper.GetCurrentLanguage();
        }

        public static bool SupportTouchDevice()
        {
            foreach (TabletDevice device in Tablet.TabletDevices)
            {
                if (device.Type == TabletDeviceType.Touch)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsFirstTriFinger()
        {
            return IsFirst(ConstVar.FirstTouchSniper);
        }

        public static bool IsFirstMouseSnipperTouch()
        {
            return IsFirst(ConstVar.FirstMouseSniperTouch);
        }

        public static bool IsFirstMouseSnipperUnTouch()
        {
            return IsFirst(ConstVar.FirstMouseSniperUnTouch);
        }

        public static void SetNotFirstTrifnger()
        {
            SetNotFirst(ConstVar.FirstTouchSniper);
        }

        public static void SetNotFirstMouseTouch()
        {
            SetNotFirst(ConstVar.FirstMouseSniperTouch);
        }

        public static void SetNotFirstMouseUnTouch()
        {
            SetNotFirst(ConstVar.FirstMouseSniperUnTouch);
        }

        private static bool IsFirst(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ConstVar.MessageTipItem.TrimStart('\\')))
            {
                return key == null || Convert.ToInt32(key.GetValue(name, 1)) != 0;
            }
        }

        private static void SetNotFirst(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ConstVar.MessageTipItem.TrimStart('\\')))
            {
                key.SetValue(name, 0, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Cuts the polygon of the first n points (xs[i], ys[i]) out of the bitmap and saves it as
        /// PNG to filename, transparent outside the polygon; false when the polygon has no area or
        /// the save fails.
        /// </summary>
        public static bool CutPiture(int[] xs, int[] ys, int n, IntPtr hbitmap, string filename)
        {
            try
            {
                System.Drawing.Point[] points = Enumerable.Range(0, n).Select(i => new System.Drawing.Point(xs[i], ys[i])).ToArray();
                int left = points.Min(p => p.X), top = points.Min(p => p.Y);
                int width = points.Max(p => p.X) - left, height = points.Max(p => p.Y) - top;
                if (width < 1 || height < 1)
                {
                    return false;
                }
                using (Bitmap screen = Image.FromHbitmap(hbitmap))
                using (Bitmap cut = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                using (Graphics gh = Graphics.FromImage(cut))
                using (GraphicsPath path = new GraphicsPath())
                {
                    path.AddPolygon(points);
                    gh.TranslateTransform(-left, -top);
                    gh.SetClip(path);
                    gh.DrawImage(screen, 0, 0, screen.Width, screen.Height);
                    cut.Save(filename, ImageFormat.Png);
                }
                return true;
            }
            catch (Exception ex)
            {
                ConstVar.logger.Error("CutPiture fail,error is " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Opens the saved capture in the system's image viewer.
        /// </summary>
        public static void ShowSnipperImage(string filename)
        {
            try
            {
                Process.Start(new ProcessStartInfo(filename) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                ConstVar.logger.Error("ShowSnipperImage fail,error is " + ex.Message);
            }
        }
    }
}
