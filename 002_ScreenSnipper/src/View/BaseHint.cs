/*
 * Base control for the first-use hint panels. The constructor records the primary screen size and
 * the DPI scale, which subclasses use to size themselves. Flash beeps and blinks the border of a
 * highlight rectangle, and the click handlers hide the hint and re-enable the main window's
 * closeWindow control. Subclasses must point bkimg at their own rectangle after
 * InitializeComponent, because Flash only changes bkimg's stroke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Forms = System.Windows.Forms;

using ScreenSnipper.Common;

namespace ScreenSnipper.View
{
    public class BaseHint : UserControl
    {
        /// <summary>
        /// Subclasses replace this with the rectangle from their XAML; each tick recolours
        /// whichever rectangle it holds at that moment.
        /// </summary>
        protected System.Windows.Shapes.Rectangle bkimg = new System.Windows.Shapes.Rectangle();
        protected int screenWidth;
        protected int screenHeight;

        protected System.Windows.Threading.DispatcherTimer _timer = null;
        protected bool blue = false;
        protected bool isFlashing = false;
        protected int flashTime = 0;
        /// <summary>
        /// Ratio of system DPI to 96, so 144 DPI gives 1.5; subclasses divide the screen size by
        /// these to get their width and height.
        /// </summary>
        protected float dpi_x_scale = 1.0f;
        protected float dpi_y_scale = 1.0f;
        protected float zoom_scale = 1.0f;
        public BaseHint() : base()
        {
            CalcBaseInfo();
        }

        private void CalcBaseInfo()
        {
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                dpi_x_scale = graphics.DpiX / 96;
                dpi_y_scale = graphics.DpiY / 96;
            }
            
            screenWidth = Forms.Screen.PrimaryScreen.Bounds.Width;
            screenHeight = Forms.Screen.PrimaryScreen.Bounds.Height;
            // Worked example: a width of 1920 at scale 1.5 gives 1920 / (1920 / 1.5) = 1920 / 1280
            // = 1.5, so this comes out equal to dpi_x_scale.
            zoom_scale = screenWidth / (Forms.Screen.PrimaryScreen.Bounds.Width / dpi_x_scale);
        }

        public void Flash()
        {
            // This guard stops a second call from starting another timer while a flash is still
            // running.
            if (isFlashing)
            {
                return;
            }
            Win32.MessageBeep(0);
            isFlashing = true;
            _timer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(80)
            };
            _timer.Tick += new EventHandler(LoopTimerTick);
            _timer.Start();
        }

        private void LoopTimerTick(object sender, EventArgs e)
        {
            if (!blue)
            {
                bkimg.Stroke = new SolidColorBrush(Color.FromArgb(255, 54, 201, 217));

            }
            else
            {
                bkimg.Stroke = null;
            }
            flashTime++;
            blue = !blue;
            // Six 80 ms ticks set the stroke on ticks 1, 3 and 5 and clear it on 2, 4 and 6, so a
            // flash lasts about 480 ms and ends with no border. Resetting the counter lets the
            // next Flash start over.
            if (flashTime >= 6)
            {
                _timer.Stop();
                flashTime = 0;
                isFlashing = false;
            }
        }

        public virtual void IKnow_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;        
            MainWindow.Global_MainWindow.closeWindow.IsEnabled = true;
        }
        public virtual void closeHint_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.Global_MainWindow.closeWindow.IsEnabled = true;
            this.Visibility = Visibility.Hidden;        
        }     
    }
}
