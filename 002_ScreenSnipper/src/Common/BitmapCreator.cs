/*
 * Captures the desktop once, in the static constructor at first use of the class, at the device
 * pixel size that GDI reports. It keeps the capture both as a GDI+ Bitmap and as a frozen WPF
 * BitmapImage. The save methods write PNG files from that stored capture: either a cropped area,
 * which is also put on the clipboard, or the whole image. SetFullBitmap replaces only the GDI+
 * copy, which the crop path reads, with an image loaded from a file.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Drawing;
using System.Runtime.InteropServices;
using Forms = System.Windows.Forms;

namespace ScreenSnipper.Common
{
    public class BitmapCreator
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr ptr);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        /// <summary>
        /// GetDeviceCaps indexes for the desktop's vertical and horizontal resolution in physical
        /// pixels, which DPI scaling does not change.
        /// </summary>
        private const int DESKTOPVERTRES = 117;
        private const int DESKTOPHORZRES = 118;

        private static System.Drawing.Bitmap fullscreen_image;
        private static BitmapImage fullScreen;

        static BitmapCreator()
        {
			int iDevWidth = 0;
            int iDevHeight = 0;

            GetResolution(ref iDevWidth,ref iDevHeight);

			// The bitmap is sized in physical pixels, so a scaled display is captured at full
			// resolution and not at its logical size.
			Bitmap bitmap = new Bitmap(iDevWidth,iDevHeight);
			using (Graphics gh = Graphics.FromImage(bitmap))
			{
				// Copies from screen origin (0, 0), the top-left of the primary monitor, into the
				// top-left of the bitmap.
				gh.CopyFromScreen(0, 0, 0, 0, new System.Drawing.Size(iDevWidth, iDevHeight), System.Drawing.CopyPixelOperation.SourceCopy);

			}
			fullscreen_image = bitmap;
            fullScreen = BitmapToBitmapImage(bitmap);
		}

        public static void GetResolution(ref int x,ref int y)
        {
            // The device context for the whole screen is released after both reads.
            IntPtr hdc = GetDC(IntPtr.Zero);
            x = GetDeviceCaps(hdc, DESKTOPHORZRES);
            y = GetDeviceCaps(hdc, DESKTOPVERTRES);
            ReleaseDC(IntPtr.Zero, hdc);
        }

        public static BitmapImage GetFullScreenImage()
        {
            return fullScreen;
        }

        public static Bitmap GetFullScreen()
        {
            return fullscreen_image;
        }


        /// <summary>
        /// Returns false when no capture is held, or when a step throws, after the error is logged.
        /// </summary>
        public static bool SaveBitmapImageIntoFile(string filePath, int x, int y, int width, int height)
        {
            Bitmap temp = null;
            try
            {
                if (null == fullscreen_image)
                {
                    return false;
                }

                temp = new Bitmap(width, height);
                using (Graphics gh = Graphics.FromImage(temp))
                {
                    // For x=100, y=50, width=300 and height=200, the source area
                    // (100,50)-(400,250) is drawn into a 300x200 bitmap at (0,0).
                    Rectangle srcR = new Rectangle(x, y, width, height);
                    Rectangle destR = new Rectangle(0, 0, width, height);
                    gh.DrawImage(fullscreen_image, destR, srcR, GraphicsUnit.Pixel);
                }

                // Windows Forms clipboard calls need an STA thread, such as the WPF UI thread.
                System.Windows.Forms.Clipboard.SetImage(temp);
                BitmapEncoder pngEncoder = new PngBitmapEncoder();
                BitmapImage bitmapImage = BitmapToBitmapImage(temp);

				// The bitmap can be disposed here because the BitmapImage was loaded with OnLoad
				// and already holds its own copy of the pixels.
				temp.Dispose();
                pngEncoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                using (FileStream stream = new FileStream(filePath, FileMode.Create))
                {
                    pngEncoder.Save(stream);
                }
            }
            catch (Exception)
            {
                 new BitmapCreator().logger.Error("SaveBitmapImageIntoFile false");
                 temp?.Dispose();
                 return false;
            }
            return true;
        }

        public static bool SaveWholeBitmapImageIntoFile(string filePath, int x, int y, int width, int height)
        {
            try
            {
                if (null == fullscreen_image)
                {
                    return false;
                }
                BitmapEncoder pngEncoder = new PngBitmapEncoder();
                // Encodes fullScreen, which was made in the static constructor, so neither the
                // coordinate arguments nor a SetFullBitmap replacement change what is written.
                pngEncoder.Frames.Add(BitmapFrame.Create(GetFullScreenImage()));
                using (FileStream stream = new FileStream(filePath, FileMode.Create))
                {
                    pngEncoder.Save(stream);
                }
            }
            catch (Exception)
            {
                new BitmapCreator().logger.Error("SaveBitmapImageIntoFile false");
                return false;
            }
            return true;
        }

        private static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            BitmapImage bitmapImage = new BitmapImage();
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                // OnLoad decodes the whole stream during EndInit, so the image stays valid after
                // the using block disposes the MemoryStream; Freeze lets other threads use it.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
            }
            return bitmapImage;
        }

        public static void SetFullBitmap(string path)
        {
            fullscreen_image = GetBitmapFromPath(path);
        }

        public static Bitmap GetBitmapFromPath(string path)
        {
            BinaryReader br = new BinaryReader(new FileStream(path, FileMode.Open,
            FileAccess.Read, FileShare.Read));
            FileInfo fi = new FileInfo(path);
            // All the bytes are read and the file is closed before decoding, so the returned
            // Bitmap works from an in-memory copy and leaves the file unlocked; the file length is
            // cast to int.
            byte[] by = br.ReadBytes((int)fi.Length);
            br.Close();
            Bitmap bitmap = new Bitmap(new MemoryStream(by));
            return bitmap;
        }


        /// <summary>
        /// This is an instance field, so the static methods create a BitmapCreator just to log
        /// through it.
        /// </summary>
        public log4net.ILog logger = log4net.LogManager.GetLogger(typeof(BitmapCreator));
    }
}
