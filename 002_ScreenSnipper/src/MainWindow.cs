/*
 * Shows a topmost overlay the size of the primary screen over a frozen screenshot, and saves the
 * part the user picks according to App.capture_type: the whole screen as soon as the window loads,
 * a dragged or hovered window rectangle, a free-form mouse lasso, or a touch gesture sorted into
 * tap, closed loop, near loop or rectangle. Pointer handlers collect points into fingerTrack and
 * the visible polyline, and keep ctlSnipper and the rectMask cut-out (built by SetMask) on the
 * current bounds. On release, the region goes to Capture as a rectangle or to Util.CutPiture as a
 * pixel polygon. A saved image is copied to the clipboard and shown, then MainWindowExit shuts the
 * application down; a failed attempt calls ResetState so the user can try again. WindowResize,
 * called from Window_Loaded, must run before any pointer handler, because it creates the stroke
 * objects and lists that those handlers use in touch and arbitrary modes.
 */
namespace ScreenSnipper
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using log4net;
    using ScreenSnipper.Common;
    using ScreenSnipper.Motion;
    using ScreenSnipper.View;    

    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window             
    {
        /// <summary>
        /// Set to this instance at the end of WindowResize; ShowWindowSnipper takes the window
        /// handle it passes to Win32 from this field.
        /// </summary>
        public static MainWindow Global_MainWindow = null;

        /// <summary>
        /// Guards the increments and decrements of totalFingers in the touch handlers.
        /// </summary>
        public static Object lockObj = new object();
        private static Object obj = new object();
        /// <summary>
        /// Pixel size of the capture bitmap, filled by BitmapCreator.GetResolution in the
        /// constructor; IfFlash and ShowWindowSnipper divide it by zoom_scale to get window units.
        /// </summary>
        private int screen_width;
        private int screen_height;
        /// <summary>
        /// Number of fingers currently down in TOUCH and ARBITARY modes; when it drops back to
        /// zero, Window_TouchUp resets the per-gesture state.
        /// </summary>
        private int totalFingers = 0;
        /// <summary>
        /// Stroke points in window units, used for the geometry tests; consecutive duplicates are
        /// skipped on button down and in TouchMove, but not in arbitrary MouseMove. The line field
        /// below is only the on-screen drawing of the stroke.
        /// </summary>
        private PointCollection fingerTrack;
        private Polyline line;
        /// <summary>
        /// For each new touch point, the atan of its slope from the first point of the stroke;
        /// passed together with relativeAngles to PointCalculator.IsRectangle.
        /// </summary>
        private List<double> angle;
        /// <summary>
        /// Direction of each touch segment from the previous point, shifted into roughly 0 to 3.14
        /// by Window_TouchMove.
        /// </summary>
        private List<double> relativeAngles;
        private Colorful flash;
        /// <summary>
        /// Set once an image has been produced; MainWindowExit gives focus back to App.foreWnd only
        /// while this is still false.
        /// </summary>
        private bool shotOk = false;
        /// <summary>
        /// True while touch fingers are down in arbitrary mode; it stops Window_MouseMove from
        /// toggling addFlash, so the flash follows every point instead of every other one.
        /// </summary>
        private bool fingerWhenArbitary = false;
        /// <summary>
        /// True from a left button press in WINDOW mode until the release, while a selection
        /// rectangle is being dragged.
        /// </summary>
        private bool snipper_tag = false;
        /// <summary>
        /// Window_TouchUp polls until this is false before it classifies a gesture.
        /// </summary>
        private bool picIsUsing = false;
        /// <summary>
        /// Anchor of the current drag or touch, in window units; InitCtlSnipper collapses the
        /// selection box onto it.
        /// </summary>
        private Point snipper_start;
        /// <summary>
        /// System DPI divided by 96, so a 144 dpi display gives 1.5; used to turn window units into
        /// Win32 screen coordinates and back.
        /// </summary>
        private float dpi_x_scale = 1;
        private float dpi_y_scale = 1;
        /// <summary>
        /// Bitmap pixels per window unit, used when cutting from the captured image; set in the
        /// constructor.
        /// </summary>
        private float zoom_scale = 1;
        /// <summary>
        /// Id of the one touch device whose moves are drawn; -1 means that no finger is tracked
        /// yet.
        /// </summary>
        private int touchId = -1;
        /// <summary>
        /// Whether pointer moves extend the stroke; arbitrary mode starts at false so that hovering
        /// draws nothing before a button press.
        /// </summary>
        private bool isDrawing = true;
        /// <summary>
        /// Toggled on each drawn point so that the flash effect is added at every other point.
        /// </summary>
        private bool addFlash = true;
        private ILog logger = log4net.LogManager.GetLogger(typeof(App));

        /// <summary>
        /// Number of polyline points after which the move handlers test for a closed loop; it grows
        /// by 500 after each test that finds none.
        /// </summary>
        private int _Step = 2000;

        /// <summary>
        /// Reads the desktop DPI and the capture resolution, and derives zoom_scale from them.
        /// Example: a bitmap 2880 pixels wide, Screen.Bounds.Width of 2880 and dpi_x_scale 1.5 give
        /// a window 1920 units wide and a zoom_scale of 2880 / 1920 = 1.5.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            ctlSnipper.CaptureEvent += new View.ImageSnipper.CaptureEventHandler(ctlSnipper_CaptureEvent);
            // A Graphics created for a null window handle reports the DPI of the desktop screen.
            using (System.Drawing.Graphics gs = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                dpi_x_scale = gs.DpiX / 96;
                dpi_y_scale = gs.DpiY / 96;
            }
            BitmapCreator.GetResolution(ref screen_width, ref screen_height);
            // Screen bounds divided by the DPI scale is the same width WindowResize gives the
            // window, so zoom_scale maps window units to bitmap pixels.
            zoom_scale = screen_width / (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / dpi_x_scale);
            // Hidden from the taskbar and kept above other windows so the overlay covers the whole
            // desktop.
            this.ShowInTaskbar = false;
            this.Topmost = true;                        
        }

        /// <summary>
        /// Fits the window to the primary screen in window units, mirrors the buttons and shows the
        /// close button for every mode except full screen, and loads the screenshot as the
        /// background. TOUCH and ARBITARY also get the stroke polyline, the point and angle lists,
        /// and a flash element that follows the pointer.
        /// </summary>
        private void WindowResize()
        {
            logger.Debug("WindowResize");
            this.Top = 0;
            this.Left = 0;
            this.Width = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / dpi_x_scale;
            this.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height / dpi_y_scale;
            if(App.CAPTURE_TYPE.FULLSCREEN != App.capture_type)
            {
                if (App.reverseDirection)
                {
                    SetRTL();
                }
                SetCloseShow();
            }
            if (App.CAPTURE_TYPE.TOUCH == App.capture_type)
            {
                // TOUCH mode loads the full bitmap from App.tempPicPath before asking
                // BitmapCreator for the image; the other branches use the image BitmapCreator
                // already has.
                BitmapCreator.SetFullBitmap(App.tempPicPath);
                rectBKImage.Fill = new ImageBrush(BitmapCreator.GetFullScreenImage());
                fingerTrack = new PointCollection();
                line = new Polyline();
                // Both drawing modes use the same 3-pixel teal stroke for the visible path.
                line.Stroke = new SolidColorBrush(Color.FromRgb(54, 201, 217));
                line.StrokeThickness = 3;
                line.Points = new PointCollection();
                angle = new List<double>();
                relativeAngles = new List<double>();
                gridBK.Children.Add(line);
                // Touch uses ColorfulFollowFinger, while arbitrary mode below uses
                // ColorFollowMouse; both are added above the stroke line in gridBK.
                flash = new ColorfulFollowFinger();
                gridBK.Children.Add(flash);
            }
            else if (App.CAPTURE_TYPE.ARBITARY == App.capture_type)
            {
                relativeAngles = new List<double>();
                angle = new List<double>();
                // Mouse moves must not draw until the left button goes down, and
                // Window_MouseLeftButtonDown sets this back to true.
                isDrawing = false;
                fingerTrack = new PointCollection();
                line = new Polyline();
                line.Stroke = new SolidColorBrush(Color.FromRgb(54, 201, 217));
                line.StrokeThickness = 3;
                line.Points = new PointCollection();
                gridBK.Children.Add(line);
                flash = new ColorFollowMouse();
                gridBK.Children.Add(flash);
                rectBKImage.Fill = new ImageBrush(BitmapCreator.GetFullScreenImage());
            }
            else
            {
                rectBKImage.Fill = new ImageBrush(BitmapCreator.GetFullScreenImage());               
            }
            Global_MainWindow = this;
        }

        /// <summary>
        /// Discards the current stroke so the next gesture starts empty: it clears the flash, the
        /// track, the polyline and both angle lists, hides the selection box and restores the full
        /// mask with its outline. It needs the lists that WindowResize creates for touch and
        /// arbitrary modes.
        /// </summary>
        private void ResetState()
        {
            if (flash != null)
            {
                flash.Children.Clear();
            }            
            ctlSnipper.Visibility = Visibility.Hidden;
            fingerTrack.Clear();
            line.Points.Clear();
            angle.Clear();
            relativeAngles.Clear();
            SetMask(0, 0, 0, 0);
            rectMask.StrokeThickness = 1;
        }

        /// <summary>
        /// Sizes the mask path host to the window and covers the whole window with no cut-out.
        /// </summary>
        private void InitMask()
        {
            rectMask.Width = this.Width;
            rectMask.Height = this.Height;
            SetMask(0, 0, 0, 0);           
        }

        /// <summary>
        /// Rebuilds the mask geometry as two closed subpaths, the selection rectangle and the whole
        /// window. Path markup defaults to the EvenOdd fill rule, so the selection becomes a hole
        /// in the mask. Only the near corner is clamped at 0 and only the far corner at the window
        /// size. Example: SetMask(10.4, 20.6, 300, 5000) on a 1920x1080 window gives "M10,21
        /// L10,1080 300,1080 300,21 z M0,0 L1920,0 1920,1080 0,1080 z". SetMask(0,0,0,0) gives an
        /// empty hole, so the whole screen is dimmed.
        /// </summary>
        private void SetMask(double x_1, double y_1, double x_2, double y_2)
        {
            int x1 = (int)Math.Round(x_1);
            int y1 = (int)Math.Round(y_1);
            int x2 = (int)Math.Round(x_2);
            int y2 = (int)Math.Round(y_2);
            if (x1 < 0)
            {
                x1 = 0;
            }
            if (y1 < 0)
            {
                y1 = 0;
            }
            if (x2 > (int)Math.Round(this.Width))
            {
                x2 = (int)Math.Round(this.Width);
            }
            if (y2 > (int)Math.Round(this.Height))
            {
                y2 = (int)Math.Round(this.Height);
            }
            string path_str = "M"
                + x1 + "," + y1 + " "
                + "L" + x1 + "," + y2 + " "
                + x2 + "," + y2 + " "
                + x2 + "," + y1 + " z"
                + " M"
                + 0 + "," + 0 + " "
                + "L" + (int)Math.Round(this.Width) + "," + 0 + " "
                + (int)Math.Round(this.Width) + "," + (int)Math.Round(this.Height) + " "
                + 0 + "," + (int)Math.Round(this.Height) + " z";
            rectMask.Data = Geometry.Parse(path_str);
        }

        /// <summary>
        /// Saves a rectangle given in window units. It scales the rectangle to bitmap pixels, clips
        /// it to the screen, and writes it through BitmapCreator to a file named with a timestamp.
        /// Example: x=-10 and width 100 at zoom 1.5 become x=-15 and width 150, which are clipped
        /// to x=0 and width 135. When the selection is empty or too small the method returns
        /// without exiting, so the overlay stays open; otherwise, even when App.image_path is
        /// empty, it ends in MainWindowExit.
        /// </summary>
        private void Capture(double ctl_x, double ctl_y, double ctl_width, double ctl_height)
        {
            if (App.image_path != "")
            {
                int x = (int)Math.Round(ctl_x * zoom_scale);
                int y = (int)Math.Round(ctl_y * zoom_scale);
                int width = (int)Math.Round(ctl_width * zoom_scale);
                int height = (int)Math.Round(ctl_height * zoom_scale);

                // Rejects zero or negative sizes before clipping, for example a drag that has not
                // moved.
                if (width < 1 || height < 1)
                {
                    return;
                }
                if (x < 0)
                {
                    width += x;
                    x = 0;
                }
                if (y < 0)
                {
                    height += y;
                    y = 0;
                }
                // Clips the far edges against the screen size in pixels, after the near edges have
                // already been moved to 0.
                if ((x + width) > (int)Math.Round(this.Width * zoom_scale))
                {
                    width = (int)Math.Round(this.Width * zoom_scale) - x;
                }
                if ((y + height) > (int)Math.Round(this.Height * zoom_scale))
                {
                    height = (int)Math.Round(this.Height * zoom_scale) - y;
                }

                // Both sides must be under 30 pixels to reject the selection, so a thin 10x200
                // strip is still saved.
                if (width < 30 && height < 30)
                {
                    return;
                }
                // App.image_path is used as a format string, and the timestamp down to
                // milliseconds fills its placeholder so repeated shots get different names.
                String filename = String.Format(App.image_path, DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                BitmapCreator.SaveBitmapImageIntoFile(filename, x, y, width, height);
                logger.Debug("Capture:filename=" + filename);
                Util.ShowSnipperImage(filename);                
            }
            MainWindowExit();
        }


        /// <summary>
        /// Shuts the overlay and the application down. It shows App.foreWnd again (the log labels
        /// command 5 as SW_SHOW). When no image was produced, it gives focus back to that window,
        /// hides the overlay and brings forward each handle GetWndHwnd returns for "Image viewer".
        /// It then sends the IPC close message, deletes the temporary files, closes the window and
        /// shuts the application down.
        /// </summary>
        private void MainWindowExit()
        {            
            logger.Debug("MainWindowExit");
            int show_window = Win32.ShowWindow(App.foreWnd, 5);
            logger.Debug("ShowWindow SW_SHOW ret=" + show_window);
            if (!shotOk && App.foreWnd != IntPtr.Zero)
            {
                Win32.SetForegroundWindow(App.foreWnd);
                this.Hide();
                GetWndHwnd getWndHwnd = new GetWndHwnd("Image viewer");
                List<IntPtr> ret = getWndHwnd.GetHwnd();
                foreach (IntPtr wnd in ret)
                {
                    Win32.SetForegroundWindow(wnd);
                }
            }
            IPCHelper.SendUICloseMsg();
            // Deleting the files can fail, for example while a file is still open; the failure is
            // only logged so the shutdown still happens.
            try
            {
                DeleteTempFile();
            }
            catch (Exception ioe)
            {
                logger.Error("delete file fail,error:" + ioe.Message);
            }
            this.Close();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Removes the temporary screenshot at ConstVar.tempPicPath and a second bitmap at a fixed
        /// path, each only if it exists; exceptions go to the caller.
        /// </summary>
        private void DeleteTempFile()
        {
            if (File.Exists(ConstVar.tempPicPath))
            {
                File.Delete(ConstVar.tempPicPath);
            }
            if (File.Exists("C:\\ProgramData\\Comms\\PCManager\\fingertemp.bmp"))
            {
                File.Delete("C:\\ProgramData\\Comms\\PCManager\\fingertemp.bmp");
            }
        }

        /// <summary>
        /// Escape cancels the whole overlay unless a first-use hint is showing. Enter captures the
        /// current selection box, but only in WINDOW mode and only when the box is visible.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {           
            if (e.Key == Key.Escape)
            {
                if (IsHintExist())
                {
                    return;
                }
                logger.Debug("esc down");
                MainWindowExit();
            }
            else if(e.Key == Key.Return)
            {
                if (App.capture_type == App.CAPTURE_TYPE.WINDOW && ctlSnipper.Visibility == Visibility.Visible)
                {
                    Capture(ctlSnipper.Margin.Left, ctlSnipper.Margin.Top, ctlSnipper.Width, ctlSnipper.Height);
                }
            }            
        }

        /// <summary>
        /// Runs once the window is shown: WindowResize first, then the mode-specific start. Full
        /// screen captures at once, and that ends in MainWindowExit. Other modes prepare the mask,
        /// and WINDOW gives the selection box a hand cursor. The window is then brought to the
        /// front and focused so that key presses reach Window_KeyDown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowResize();
            if (App.capture_type == App.CAPTURE_TYPE.FULLSCREEN)
            {
                Capture(0, 0, this.Width, this.Height);
            }
            else if (App.capture_type == App.CAPTURE_TYPE.TOUCH && Util.IsFirstTriFinger())
            {
                InitMask();
            }
            else
            {
                InitMask();
                if (App.capture_type == App.CAPTURE_TYPE.WINDOW)
                {
                    ctlSnipper.Cursor = System.Windows.Input.Cursors.Hand;
                }
            }
            if(App.capture_type == App.CAPTURE_TYPE.TOUCH)
            {
                // In TOUCH mode the mouse pointer is moved to the right edge of the screen, just
                // below a 55-unit band at the top, using pixel coordinates.
                Win32.SetCursorPos((int)(this.Width * zoom_scale), (int)(55 * dpi_y_scale + 10));
            }
            // Queued on the dispatcher so that the hint checks run after loading finishes. At most
            // one first-use hint is chosen: touchHint in TOUCH mode, trifingerTip on touch-capable
            // devices, or unTouchTip otherwise. While a hint is up, the close button is disabled
            // and IsHintExist makes most input handlers return early.
            Dispatcher.BeginInvoke(new Action(() =>
            {                
                if (App.capture_type == App.CAPTURE_TYPE.TOUCH)
                {
                    if (Util.IsFirstTriFinger())
                    {
                        Thread.Sleep(200);
                        touchHint.Visibility = Visibility.Visible;
                        closeWindow.IsEnabled = false;
                        if (App.reverseDirection)
                        {
                            touchHint.FlowDirection = FlowDirection.RightToLeft;
                        }
                    }
                }
                else if (Util.SupportTouchDevice())
                {
                    if (Util.IsFirstTriFinger() && Util.IsFirstMouseSnipperTouch())
                    {
                        Thread.Sleep(200);
                        trifingerTip.Visibility = Visibility.Visible;
                        closeWindow.IsEnabled = false;
                        if (App.reverseDirection)
                        {
                            trifingerTip.FlowDirection = FlowDirection.RightToLeft;
                            trifingerTip.triFingerMove.FlowDirection = FlowDirection.LeftToRight;
                        }
                    }
                }
                else if (Util.IsFirstMouseSnipperUnTouch())
                {
                    Thread.Sleep(200);
                    unTouchTip.Visibility = Visibility.Visible;
                    closeWindow.IsEnabled = false;
                    if (App.reverseDirection)
                    {
                        unTouchTip.FlowDirection = FlowDirection.RightToLeft;
                    }
                }
            }));
            // Forces the overlay to the foreground so it receives keyboard input even though it is
            // not shown in the taskbar.
            Win32.SetForegroundWindow(new WindowInteropHelper(this).Handle);
            Win32.SetWindowUp(new WindowInteropHelper(this).Handle);
            this.Focus();
        }

        /// <summary>
        /// Starts a selection. While a hint is visible, IfFlash flashes the hint if the click falls
        /// outside it, and nothing else happens. WINDOW mode starts a drag rectangle and captures
        /// the mouse so moves outside the window still arrive. ARBITARY mode starts a lasso stroke,
        /// adds the press point unless it repeats the last one, and cuts the mask to the bounding
        /// box.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point down_point = e.GetPosition(this);
            if (IfFlash(down_point))
            {
                return;
            }
            if (App.capture_type == App.CAPTURE_TYPE.WINDOW)
            {
                rectMask.StrokeThickness = 0;
                this.CaptureMouse();
                snipper_tag = true;
                snipper_start = e.GetPosition(this);
                InitCtlSnipper();
                // The mask stays fully closed until the first mouse move gives the drag rectangle
                // a size.
                SetMask(0, 0, 0, 0);
            }
            else if (App.capture_type == App.CAPTURE_TYPE.ARBITARY)
            {
                rectMask.StrokeThickness = 0;
                this.CaptureMouse();
                rectBKImage.StrokeThickness = 0;
                snipper_start = e.GetPosition(this);
                InitCtlSnipper();
                isDrawing = true;
                // The press point always goes onto the visible line, but fingerTrack gets it only
                // if it differs from the last tracked point, so a second press at the same spot
                // adds no duplicate vertex.
                line.Points.Add(down_point);
                if (fingerTrack.Count == 0)
                {                    
                    fingerTrack.Add(e.GetPosition(this));
                }
                else if (down_point.X != fingerTrack.Last().X || down_point.Y != fingerTrack.Last().Y)
                {
                    fingerTrack.Add(e.GetPosition(this));
                }
                MyRect minRect = PointCalculator.FindMinRect(fingerTrack);
                SetMask(minRect.left, minRect.top, minRect.right, minRect.bottom);            
            }
        }

        /// <summary>
        /// Finishes a selection. ARBITARY mode classifies the lasso as a closed loop, a near loop,
        /// or neither, and cuts a polygon for the first two. WINDOW mode releases the mouse, and
        /// the snipper_tag block at the end captures the dragged rectangle.
        /// </summary>
        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (IsHintExist())
            {
                return;
            }
            logger.Debug("Window_MouseLeftButtonUp");
            if (App.capture_type == App.CAPTURE_TYPE.ARBITARY)
            {
                this.ReleaseMouseCapture();
                addFlash = true;
                try
                {
                    // A release with an empty track, for example after a press while a hint was
                    // up, does nothing in this branch.
                    if (fingerTrack.Count > 0)
                    {
                        isDrawing = false;
                        int start = 0;
                        int end = fingerTrack.Count - 1;
                        String filename = String.Format(App.image_path, DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                        Point upPoint = e.GetPosition(this);
                        line.Points.Add(upPoint);
                        fingerTrack.Add(upPoint);
                        // IsCrossCircle reports through start and end the index range of the part
                        // of the stroke that closes on itself; only that part is used as the
                        // polygon.
                        if (PointCalculator.IsCrossCircle(fingerTrack, ref start, ref end))
                        {
                            // Holds the loop points plus one closing vertex. Example: start=3 and
                            // end=10 give 8 loop points in slots 0..7, and slot 8 closes the
                            // polygon.
                            int[] xstack = new int[(end - start) + 2];
                            int[] ystack = new int[(end - start) + 2];
                                
                            for (int i = start; i <= end; ++i)
                            {
                                xstack[i - start] = (int)(fingerTrack[i].X * zoom_scale);
                                ystack[i - start] = (int)(fingerTrack[i].Y * zoom_scale);
                            }
                            // When points exist on both sides of the loop, the closing vertex is
                            // where segment (start-1,start) meets segment (end,end+1). When the
                            // loop touches either end of the track, the last loop point is
                            // repeated instead.
                            if (start >= 1 && end < fingerTrack.Count - 1)
                            {
                                bool cross_tag = false;
                                Point cross_point = PointCalculator.GetCrossPoint(fingerTrack[start - 1], fingerTrack[start], fingerTrack[end], fingerTrack[end + 1], out cross_tag);                                   
                                xstack[(end - start) + 1] = (int)(cross_point.X * zoom_scale);
                                ystack[(end - start) + 1] = (int)(cross_point.Y * zoom_scale);                                  
                            }
                            else
                            {                                    
                                xstack[(end - start) + 1] = xstack[(end - start)];
                                ystack[(end - start) + 1] = ystack[(end - start)];
                            }
                            // Success is judged only by whether CutPiture created the output file.
                            Util.CutPiture(xstack, ystack, ((end - start) + 2), BitmapCreator.GetFullScreen().GetHbitmap(), filename);           
                            if (File.Exists(filename))
                            {
                                shotOk = true;
                                // The image is loaded from the saved file and copied to the
                                // clipboard; the using block releases the bitmap once the copy is
                                // done.
                                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(filename))
                                {
                                    System.Windows.Forms.Clipboard.SetImage(bitmap);
                                }
                                Util.ShowSnipperImage(filename);
                                MainWindowExit();
                            }
                            else
                            {
                                ResetState();
                            }
                        }
                        else if (PointCalculator.IsNearCircle(fingerTrack))
                        {
                            // A stroke that almost closes. temp_start is the first point in the
                            // first half that is more than 30 units from the start in X or Y.
                            // temp_end is found by scanning the second half backward for a point
                            // more than 15 units from the end. The lines through those points and
                            // the ends are extended until they cross, and a BezierCurve from first
                            // point through that crossing to last point bridges the gap.
                            start = 0;
                            end = fingerTrack.Count - 1;
                            int temp_start = 1;
                            int temp_end = end - 1;
                            int i = 0;
                            for (i = 0; i < fingerTrack.Count / 2; ++i)
                            {
                                if (Math.Abs(fingerTrack[i].X - fingerTrack[0].X) > 30 || Math.Abs(fingerTrack[i].Y - fingerTrack[0].Y) > 30)
                                {
                                    temp_start = i;
                                    break;
                                }
                            }
                            for (i = fingerTrack.Count - 1; i > fingerTrack.Count / 2; --i)
                            {
                                if (Math.Abs(fingerTrack[i].X - fingerTrack.Last().X) > 15 || Math.Abs(fingerTrack[i].Y - fingerTrack.Last().Y) > 15)
                                {
                                    temp_end = i;
                                    break;
                                }
                            }
                            bool flag = false;
                            Point cross_point = PointCalculator.GetCrossPoint(fingerTrack[temp_start], fingerTrack[0], fingerTrack[temp_end], fingerTrack[end], out flag);
                            BezierCurve bc = new BezierCurve(fingerTrack.First(), cross_point, fingerTrack.Last());
                            PointCollection curve = bc.GetBezierCurve();                                
                            // Sized for the whole track plus the curve points. Example: 100 track
                            // points (end=99) and a 20-point curve give 120 slots. The track fills
                            // 0..99 and curve[0..18] fill 100..118, so 119 vertices are passed to
                            // CutPiture.
                            int[] xstack = new int[(end - start) + curve.Count + 1];
                            int[] ystack = new int[(end - start) + curve.Count + 1];
                            for(int  j = start ; j <= end ; ++j)
                            {
                                xstack[j - start] = (int)(fingerTrack[j].X * zoom_scale);
                                ystack[j - start] = (int)(fingerTrack[j].Y * zoom_scale);
                            }
                            i = 0;
                            for (int j = end + 1; j < (end - start) + curve.Count; ++j,++i)
                            {
                                // Curve points that fall outside the window repeat the previous
                                // vertex, which keeps the polygon on screen without changing the
                                // vertex count.
                                if (curve[i].X < 0 || curve[i].X > this.Width || curve[i].Y < 0 || curve[i].Y > this.Height)
                                {
                                    xstack[j] = xstack[j - 1];
                                    ystack[j] = ystack[j - 1];
                                }
                                else
                                {
                                    xstack[j] = (int)(curve[i].X * zoom_scale);
                                    ystack[j] = (int)(curve[i].Y * zoom_scale);                                   
                                }
                            }                            
                            Util.CutPiture(xstack, ystack, (end - start) + curve.Count, BitmapCreator.GetFullScreen().GetHbitmap(), filename);
                            if (File.Exists(filename))
                            {                                
                                try
                                {
                                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(filename))
                                    {
                                        System.Windows.Forms.Clipboard.SetImage(bitmap);
                                    }
                                    Util.ShowSnipperImage(filename);
                                    shotOk = true;
                                    MainWindowExit();
                                }
                                catch (Exception ex1)
                                {
                                    logger.Debug("arbitary screen fail1,saveName=" + filename);
                                    ResetState();
                                }
                            }
                            else
                            {
                                ResetState();
                            }
                        }
                        else
                        {
                            // A stroke that neither crosses nor nearly closes is discarded, and
                            // the flash is left at the release point.
                            flash.MoveWithFinger(e.GetPosition(this).X, e.GetPosition(this).Y);
                            ResetState();
                        }
                    }
                }
                catch (Exception ex2)
                {
                    // Any failure while classifying or cutting drops the stroke instead of leaving
                    // the overlay half updated.
                    logger.Debug("crash at somewhere" + ex2.Message);
                    ResetState();
                }
            }
            else if (App.capture_type == App.CAPTURE_TYPE.WINDOW)
            {
                this.ReleaseMouseCapture();
            }
            // Set only by a WINDOW-mode drag. Capture normally exits; if it returned because the
            // box was too small, the box and mask are reset so the user can drag again.
            if (snipper_tag)
            {
                Capture(ctlSnipper.Margin.Left, ctlSnipper.Margin.Top, ctlSnipper.Width, ctlSnipper.Height);
                shotOk = true;
                snipper_tag = false;
                SetMask(0, 0, 0, 0);
                InitCtlSnipper();
                rectMask.StrokeThickness = 1;
            }
        }

        /// <summary>
        /// Tracks the pointer unless a hint is showing. A WINDOW drag resizes the box between the
        /// anchor and the pointer, whichever corner is dragged. Without a drag, the window under
        /// the pointer is highlighted. In ARBITARY mode, every move while drawing extends the lasso
        /// and updates the flash, the box and the mask.
        /// </summary>
        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (IsHintExist())
            {
                return;
            }
            if (App.capture_type == App.CAPTURE_TYPE.WINDOW)
            {
                if (snipper_tag)
                {                    
                    Point current_point = e.GetPosition(this);
                    logger.Debug("mouse move x=" + current_point.X + " y=" + current_point.Y); 
                    // Min of the two points gives the top-left corner and Abs of their difference
                    // gives the size, so dragging up or left still yields a valid rectangle.
                    SetCtlSnipper(Math.Min(current_point.X, snipper_start.X), Math.Min(current_point.Y, snipper_start.Y), Math.Abs(current_point.X - snipper_start.X), Math.Abs(current_point.Y - snipper_start.Y));
                    SetMask(ctlSnipper.Margin.Left, ctlSnipper.Margin.Top, ctlSnipper.Margin.Left + ctlSnipper.Width, ctlSnipper.Margin.Top + ctlSnipper.Height);
                    logger.Debug("ctlSnipper:" + ctlSnipper.Margin.Left + ctlSnipper.Margin.Top + (ctlSnipper.Margin.Left + ctlSnipper.Width) + (ctlSnipper.Margin.Top + ctlSnipper.Height));
                    return;
                }
                else
                {
                    rectMask.StrokeThickness = 0;
                    Point point = e.GetPosition(this);
                    ctlSnipper.Visibility = Visibility.Visible;
                    IntPtr windowHandle = new WindowInteropHelper(this).Handle;
                    // Window units are multiplied by the DPI scale to get the screen pixels Win32
                    // expects, and this window's own handle is passed along with the point.
                    IntPtr wnd = Win32.GetWindowFromPoint((int)Math.Round(point.X * dpi_x_scale), (int)Math.Round(point.Y * dpi_y_scale), windowHandle, true, false);
                    DrawWindowEdge(wnd);
                    SetMask(ctlSnipper.Margin.Left, ctlSnipper.Margin.Top, ctlSnipper.Margin.Left + ctlSnipper.Width, ctlSnipper.Margin.Top + ctlSnipper.Height);
                    return;
                }
            }
            else if (App.capture_type == App.CAPTURE_TYPE.ARBITARY)
            {
                if (isDrawing)
                {
                   Point current_point = e.GetPosition(this);                    
                   fingerTrack.Add(current_point);                    
                   // Long strokes are tested for a loop only after each _Step points. Example:
                   // with no loop at 2001 points, the next test comes at 2501. A loop found this
                   // way discards the stroke, but isDrawing stays true, so the current point
                   // starts a new line.
                   if (line.Points.Count() > _Step)
                   {
                        // 主动计算判断是否形成闭环， 如果形成则退出
                        int start = 0;
                        int end = 0;
                        if (PointCalculator.IsCrossCircle(fingerTrack, ref start, ref end))
                        {                           
                            ResetState();
                        }
                        else
                        {
                            _Step += 500;                            
                        }
                   }
                    line.Points.Add(current_point);
                    if (addFlash)
                    {
                        flash.MoveWithFinger(current_point.X, current_point.Y);
                    }
                    // With the mouse alone, addFlash alternates so that a flash is added at every
                    // other point; while touch fingers are down it stays as it is.
                    if (!fingerWhenArbitary)
                    {
                        addFlash = !addFlash;
                    }
                   // The selection box and the mask cut-out follow the bounding box of all tracked
                   // points.
                   MyRect minRect = PointCalculator.FindMinRect(fingerTrack);
                   SetCtlSnipper(minRect.left, minRect.top, minRect.right - minRect.left, minRect.bottom - minRect.top);
                   SetMask(minRect.left, minRect.top, minRect.right, minRect.bottom);
                }
            }
        }

        /// <summary>
        /// Raised by the ImageSnipper control; only in WINDOW mode does it save the box's current
        /// rectangle.
        /// </summary>
        private void ctlSnipper_CaptureEvent(Object sender)
        {
            if (App.capture_type == App.CAPTURE_TYPE.WINDOW)
            {
                Capture(ctlSnipper.Margin.Left, ctlSnipper.Margin.Top, ctlSnipper.Width, ctlSnipper.Height);
            }
        }

        /// <summary>
        /// Registers a finger. While a hint is showing, the event is left unhandled and nothing is
        /// counted. In TOUCH mode the cursor is hidden, the device is captured, and only the first
        /// finger of a gesture becomes the tracked one and seeds fingerTrack; later fingers are
        /// only counted. ARBITARY mode counts fingers and flags that touch is active.
        /// </summary>
        private void Window_TouchDown(object sender, TouchEventArgs e)
        {
            if (IsHintExist())
            {
                e.Handled = false;
                return;
            }
            if (App.capture_type == App.CAPTURE_TYPE.TOUCH)
            {
                lock(lockObj)
                {
                    totalFingers++;
                }
                this.Cursor = System.Windows.Input.Cursors.None;
                rectMask.StrokeThickness = 0;
                CaptureTouch(e.TouchDevice);
                snipper_start = e.GetTouchPoint(this).Position;
                InitCtlSnipper();
                // touchId stays set until every finger has lifted, so a second finger cannot take
                // over the stroke.
                if (touchId < 0)
                {
                    touchId = e.TouchDevice.Id;
                    fingerTrack.Add(e.GetTouchPoint(this).Position);
                }
            }
            else if (App.capture_type == App.CAPTURE_TYPE.ARBITARY)
            {
                lock(lockObj)
                {
                    totalFingers++;
                }
                rectMask.StrokeThickness = 0;
                fingerWhenArbitary = true;
            }
            else
            {
                rectMask.StrokeThickness = 0;
            }
        }

        /// <summary>
        /// Extends the touch stroke from the tracked finger only, using the intermediate points
        /// batched since the last event. Each new distinct point adds to fingerTrack, angle and
        /// relativeAngles, and the box and mask are then refitted to the bounds.
        /// </summary>
        private void Window_TouchMove(object sender, TouchEventArgs e)
        {
            if (IsHintExist())
            {
                return;
            }
            if (App.capture_type == App.CAPTURE_TYPE.TOUCH && isDrawing)
            {                             
                if (e.TouchDevice.Id != touchId)
                {
                    return;
                }
                foreach (TouchPoint point in e.GetIntermediateTouchPoints(this))
                {
                    Point tempPoint = point.Position;                                        
                    line.Points.Add(tempPoint);
                    
                    // Without a flash element the handler returns at once, so neither fingerTrack
                    // nor the box is updated for the rest of the batch.
                    if (flash == null)
                    {
                        return;
                    }

                    // Invoke runs the toggle synchronously, so the flash state is updated before
                    // the next point is processed.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        if (addFlash)
                        {
                            flash.MoveWithFinger(tempPoint.X, tempPoint.Y);
                        }
                        addFlash = !addFlash;
                    }));                   
                                        
                    if (line.Points.Count() > _Step)
                    {
                        // 主动计算判断是否形成闭环， 如果形成则退出
                        int start = 0;
                        int end = 0;
                        if (PointCalculator.IsCrossCircle(fingerTrack, ref start, ref end))
                        {
                            ResetState();
                        }
                        else
                        {
                            _Step += 500;
                        }
                    }

                    
                    // After the else-if below adds a point, fingerTrack has at least two entries,
                    // so the index Count - 2 is always the previous point.
                    if (fingerTrack.Count == 0)
                    {
                        fingerTrack.Add(e.GetTouchPoint(this).Position);
                    }
                    else if (tempPoint.X != fingerTrack.Last().X || tempPoint.Y != fingerTrack.Last().Y)
                    {
                        fingerTrack.Add(tempPoint);                                                                        
                        if (tempPoint.X != fingerTrack.First().X)
                        {
                            // Angle of the line from the first point of the stroke to this point;
                            // vertical lines, which would divide by zero, are recorded as 1.57.
                            double tanTheta = Math.Atan(((tempPoint.Y - fingerTrack.First().Y) / (tempPoint.X - fingerTrack.First().X)));
                            angle.Add(tanTheta);
                        }
                        else
                        {
                            angle.Add(1.57);
                        }
                        if (tempPoint.X != fingerTrack[fingerTrack.Count - 2].X)
                        {
                            double tanTheta = Math.Atan(((tempPoint.Y - fingerTrack[fingerTrack.Count - 2].Y) / (tempPoint.X - fingerTrack[fingerTrack.Count - 2].X)));
                            // Negative atan results get 3.14 added, mapping segment directions
                            // into roughly 0 to 3.14. Example: dx=-1, dy=1 gives atan(-1) =
                            // -0.785, stored as 2.355. A flat segment that follows a direction
                            // above 1.57 is stored as 3.14 instead of 0, so it stays close to the
                            // previous direction.
                            if (tanTheta < 0)
                            {
                                tanTheta += 3.14;
                            }
                            else if (tanTheta == 0 && relativeAngles.Count > 0 && relativeAngles[relativeAngles.Count - 1] > 1.57)
                            {
                                tanTheta += 3.14;
                            }
                            relativeAngles.Add(tanTheta);
                        }
                        else
                        {
                            relativeAngles.Add(1.57);
                        }
                    }
                    // The box and mask follow the bounds after every intermediate point, not just
                    // once per event.
                    MyRect minRect = PointCalculator.FindMinRect(fingerTrack);
                    SetCtlSnipper(minRect.left, minRect.top, minRect.right - minRect.left, minRect.bottom - minRect.top);
                    SetMask(minRect.left, minRect.top, minRect.right, minRect.bottom);
                }                
            }
        }


        /// <summary>
        /// Releases a finger. In ARBITARY mode, lifting the last finger restores the flash
        /// toggling. In TOUCH mode, lifting the tracked finger classifies the gesture: a small tap
        /// captures the full screen, a crossing loop or near loop is cut as a polygon, and a
        /// rectangle gesture captures a nearby window or the drawn rectangle. Lifting the last
        /// finger re-arms tracking.
        /// </summary>
        private void Window_TouchUp(object sender, TouchEventArgs e)
        {
            if (IsHintExist())
            {
                return;
            }
            lock(lockObj)
            {
                totalFingers--;
            }
            if (App.capture_type == App.CAPTURE_TYPE.ARBITARY)
            {
                if (totalFingers == 0)
                {
                    addFlash = true;
                    fingerWhenArbitary = false;
                }
            }
            else if (App.capture_type == App.CAPTURE_TYPE.TOUCH)
            {
                if (totalFingers == 0)
                {
                    this.Cursor = System.Windows.Input.Cursors.Arrow;
                }                
                this.ReleaseTouchCapture(e.TouchDevice);
                int start = 0;
                int end = fingerTrack.Count - 1;
                String filename = String.Format(App.image_path, DateTime.Now.ToString("yyyyMMddHHmmssfff"));
                if (isDrawing)
                {
                    if (e.TouchDevice.Id == touchId)
                    {
                        Point point = e.GetTouchPoint(this).Position;
                        line.Points.Add(point);
                        fingerTrack.Add(point);                        
                        MyRect minRect = PointCalculator.FindMinRect(fingerTrack);
                        double width = minRect.right - minRect.left;
                        double height = minRect.bottom - minRect.top;
                        while (picIsUsing)
                        {
                            Thread.Sleep(10);
                        }
                        
                        // A tap means fewer than 150 points inside a box under 20x20 window units.
                        if (fingerTrack.Count < 150 && width < 20 && height < 20)                        
                        {
                            int x_res = 0;
                            int y_res = 0;
                            BitmapCreator.GetResolution(ref x_res, ref y_res);
                            //截掉两指按下退出滑动窗口的情况
                            Rect sWindowTouch;
                            if (App.reverseDirection)
                            {
                                sWindowTouch = new Rect(0, 0, 55 * dpi_x_scale, 55 * dpi_y_scale);
                            }
                            else
                            {
                                // A square 55 DPI-scaled units wide in the top-right corner of the
                                // screen, or in the top-left when reverseDirection is set, in
                                // pixels; a tap there exits instead of capturing. The tap point is
                                // scaled by zoom_scale to the same pixel space before the test.
                                sWindowTouch = new Rect(x_res - 55 * dpi_x_scale, 0, 55 * dpi_x_scale, 55 * dpi_y_scale);
                            }
                            Point testPoint = new Point(point.X * zoom_scale, point.Y * zoom_scale);
                            if (!sWindowTouch.Contains(testPoint))
                            {
                                try
                                {
                                    Capture(0, 0, this.Width, this.Height);
                                }
                                catch (Exception fullscreen_exp)
                                {
                                    logger.Error("fullscreen capture fail" + fullscreen_exp.ToString());
                                    ResetState();
                                }
                            }
                            else
                            {
                                MainWindowExit();
                            }
                        }
                        else if (PointCalculator.IsCrossCircle(fingerTrack, ref start, ref end))
                        {
                            // Same polygon build as in arbitrary mode: the loop points from start
                            // to end, plus a closing vertex at the crossing of the segments on
                            // either side, or a repeat of the last point when the loop touches
                            // either end of the track.
                            int[] xstack = new int[end - start + 2];
                            int[] ystack = new int[end - start + 2];
                            for (int i = start; i <= end; ++i)
                            {
                                xstack[i - start] = (int)(fingerTrack[i].X * zoom_scale);
                                ystack[i - start] = (int)(fingerTrack[i].Y * zoom_scale);
                            }
                            if (start >= 1 && end < fingerTrack.Count - 1)
                            {
                                bool cross_tag = false;
                                Point cross_point = PointCalculator.GetCrossPoint(fingerTrack[start - 1], fingerTrack[start], fingerTrack[end], fingerTrack[end + 1], out cross_tag);                                
                                xstack[end - start + 1] = (int)(cross_point.X * zoom_scale);
                                ystack[end - start + 1] = (int)(cross_point.Y * zoom_scale);
                            }
                            else
                            {
                                xstack[(end - start) + 1] = xstack[end - start];
                                ystack[(end - start) + 1] = ystack[end - start];
                            }
                            Util.CutPiture(xstack, ystack, end - start + 2, BitmapCreator.GetFullScreen().GetHbitmap(), filename);
                            // The return skips the final block that re-arms drawing, so isDrawing
                            // is restored here when no fingers remain.
                            if (!File.Exists(filename))
                            {
                                ResetState();
                                if (totalFingers == 0)
                                {
                                    isDrawing = true;
                                }
                                logger.Error("cut circle bu with no pic");
                                return;
                            }
                            else
                            {     
                                try
                                {
                                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(filename))
                                    {
                                        System.Windows.Forms.Clipboard.SetImage(bitmap);
                                    }
                                    Util.ShowSnipperImage(filename);
                                    shotOk = true;
                                    MainWindowExit();                                    
                                }
                                catch (Exception ex2)
                                {
                                    logger.Error("circle screen fail" + ex2.ToString());
                                    ResetState();
                                }
                            }

                        }
                        else if (PointCalculator.IsNearCircle(fingerTrack))
                        {
                            // Same near-loop closing as in arbitrary mode: the ends are extended
                            // to a crossing point, which becomes the middle control point of a
                            // BezierCurve, and curve points that leave the window repeat the
                            // previous vertex.
                            start = 0;
                            end = fingerTrack.Count - 1;
                            int temp_start = 1;
                            int temp_end = end - 1;
                            int i = 0;
                            for (i = 0; i < fingerTrack.Count / 2; ++i)
                            {
                                if (Math.Abs(fingerTrack[i].X - fingerTrack[0].X) > 30 || Math.Abs(fingerTrack[i].Y - fingerTrack[0].Y) > 30)
                                {
                                    temp_start = i;
                                    break;
                                }
                            }
                            for (i = fingerTrack.Count - 1; i > fingerTrack.Count / 2; --i)
                            {
                                if (Math.Abs(fingerTrack[i].X - fingerTrack.Last().X) > 15 || Math.Abs(fingerTrack[i].Y - fingerTrack.Last().Y) > 15)
                                {
                                    temp_end = i;
                                    break;
                                }
                            }
                            bool flag = false;
                            Point cross_point = PointCalculator.GetCrossPoint(fingerTrack[temp_start], fingerTrack[0], fingerTrack[temp_end], fingerTrack[end], out flag);
                            BezierCurve bc = new BezierCurve(fingerTrack.First(), cross_point, fingerTrack.Last());
                            PointCollection curve = bc.GetBezierCurve();
                            int[] xstack = new int[(end - start) + curve.Count + 1];
                            int[] ystack = new int[(end - start) + curve.Count + 1];
                            for (int j = start; j <= end; ++j)
                            {
                                xstack[j - start] = (int)(fingerTrack[j].X * zoom_scale);
                                ystack[j - start] = (int)(fingerTrack[j].Y * zoom_scale);
                            }
                            i = 0;
                            for (int j = end + 1; j < (end - start) + curve.Count; ++j, ++i)
                            {
                                if (curve[i].X < 0 || curve[i].X > this.Width || curve[i].Y < 0 || curve[i].Y > this.Height)
                                {
                                    xstack[j] = xstack[j - 1];
                                    ystack[j] = ystack[j - 1];
                                }
                                else
                                {
                                    xstack[j] = (int)(curve[i].X * zoom_scale);
                                    ystack[j] = (int)(curve[i].Y * zoom_scale);                                    
                                }
                            }
                            // Here the cut must both report success and leave a file before the
                            // image is copied and shown.
                            if (Util.CutPiture(xstack, ystack, (end - start) + curve.Count, BitmapCreator.GetFullScreen().GetHbitmap(), filename) && File.Exists(filename))
                            {                                
                                try
                                {
                                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(filename))
                                    {
                                        System.Windows.Forms.Clipboard.SetImage(bitmap);
                                    }
                                    Util.ShowSnipperImage(filename);
                                    shotOk = true;
                                    MainWindowExit();
                                }
                                catch (Exception ex3)
                                {
                                    logger.Debug("circle screen fail" + ex3.ToString());
                                    ResetState();
                                }
                            }
                        }
                        else if (PointCalculator.IsRectangle(angle, relativeAngles, fingerTrack))
                        {
                            logger.Debug("IsRectangle");
                            IntPtr windowHandle = new WindowInteropHelper(this).Handle;
                            IntPtr wnd = IntPtr.Zero;
                            try
                            {
                                wnd = Win32.GetNearWindowFromLine((int)(fingerTrack.First().X * dpi_x_scale), (int)(fingerTrack.First().Y * dpi_y_scale), (int)(fingerTrack.Last().X * dpi_x_scale),
                                    (int)(fingerTrack.Last().Y * dpi_y_scale), windowHandle);
                            }
                            catch (Exception exc)
                            {
                                // If the window lookup throws, the overlay exits without saving.
                                MainWindowExit();
                                return;
                            }
                            bool cut_ret = false;
                            if (wnd != IntPtr.Zero)
                            {
                                DrawWindowEdge(wnd);
                                Capture(ctlSnipper.Margin.Left, ctlSnipper.Margin.Top, ctlSnipper.Width, ctlSnipper.Height);
                                shotOk = true;
                            }
                            else
                            {
                                int[] xstack = new int[4];
                                int[] ystack = new int[4];
                                xstack[0] = (int)(fingerTrack[0].X * zoom_scale);
                                ystack[0] = (int)(fingerTrack[0].Y * zoom_scale);
                                xstack[1] = (int)(fingerTrack[0].X * zoom_scale);
                                ystack[1] = (int)(fingerTrack.Last().Y * zoom_scale);
                                xstack[2] = (int)(fingerTrack.Last().X * zoom_scale);
                                ystack[2] = (int)(fingerTrack.Last().Y * zoom_scale);
                                xstack[3] = (int)(fingerTrack.Last().X * zoom_scale);
                                ystack[3] = (int)(fingerTrack[0].Y * zoom_scale);
                                cut_ret = Util.CutPiture(xstack, ystack, 4, BitmapCreator.GetFullScreen().GetHbitmap(), filename);
                            }
                            
                            if (cut_ret && File.Exists(filename))
                            {                                
                                try
                                {
                                    Util.ShowSnipperImage(filename);
                                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(filename))
                                    {
                                        System.Windows.Forms.Clipboard.SetImage(bitmap);
                                    }
                                    shotOk = true;
                                    MainWindowExit();
                                }
                                catch (Exception ex3)
                                {
                                    logger.Error("rectangle screen fail" + ex3.ToString());
                                    ResetState();
                                }
                            }
                        }
                        // Clears the stroke whenever the classification above falls through
                        // without returning, so the next gesture starts empty.
                        ResetState();
                    }
                }
                // Only when the last finger lifts are the mask outline, the tracked finger and
                // drawing restored, so a gesture with several fingers is handled once.
                if (totalFingers == 0)
                {
                    rectMask.StrokeThickness = 1;
                    touchId = -1;
                    isDrawing = true;                    
                }
            }
        }

        /// <summary>
        /// Sizes the selection box to a window. Win32 rectangles are in screen pixels and are
        /// divided by the DPI scales to get window units. Left, right and bottom come from the
        /// client area, while top comes from the outer window rectangle plus 2, so the title area
        /// is included. A zero handle selects the whole overlay.
        /// </summary>
        private void DrawWindowEdge(IntPtr hwnd)
        {
            if (hwnd!= IntPtr.Zero)
            {
                WindowInfo info = Win32.GetWindowInfo(hwnd);
                int left = info.WndInfo.rcClient.Left;
                int top = info.WndInfo.rcWindow.Top + 2;
                int right = info.WndInfo.rcClient.Right;
                int bottom = info.WndInfo.rcClient.Bottom;
                ctlSnipper.Margin = new Thickness(left / dpi_x_scale, top / dpi_y_scale, 0, 0);
                ctlSnipper.Width = (right - left) / dpi_x_scale;
                ctlSnipper.Height = (bottom - top) / dpi_y_scale;
            }
            else
            {
                ctlSnipper.Margin = new Thickness(0);
                ctlSnipper.Width = this.Width;
                ctlSnipper.Height = this.Height;
            }
        }

        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            if (IsHintExist())
            {
                return;
            }
            MainWindowExit();
        }

        /// <summary>
        /// Shows the selection box collapsed to zero size at snipper_start, ready to grow with the
        /// next move.
        /// </summary>
        private void InitCtlSnipper()
        {
            ctlSnipper.Visibility = Visibility.Visible;
            ctlSnipper.Margin = new Thickness(snipper_start.X, snipper_start.Y, 0, 0);
            ctlSnipper.Width = 0;
            ctlSnipper.Height = 0;
        }

        /// <summary>
        /// Places the box by its top-left margin; the right and bottom margins stay 0.
        /// </summary>
        private void SetCtlSnipper(double left, double top, double width, double height)
        {
            ctlSnipper.Margin = new Thickness(left, top, 0 , 0);
            ctlSnipper.Width = width;
            ctlSnipper.Height = height;
        }

        /// <summary>
        /// Mirrors the button row and the tip grid for right-to-left layouts; WindowResize calls it
        /// when App.reverseDirection is set.
        /// </summary>
        public void SetRTL()
        {
            btnGrid.FlowDirection = FlowDirection.RightToLeft;
            UnTouchTipGrid.FlowDirection = FlowDirection.RightToLeft;          
        }

        public void SetCloseShow()
        {
            closeWindow.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A right-button release clears the current selection without exiting, leaving the whole
        /// screen masked again.
        /// </summary>
        private void ScreenSnipper_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetMask(0, 0, 0, 0);
            InitCtlSnipper();
            rectMask.StrokeThickness = 1;
        }

        /// <summary>
        /// Draws attention to the hint when the user acts outside its area; acting on the hint
        /// itself does not flash it.
        /// </summary>
        private void FlashHint(Point point, Rect rect, BaseHint hint)
        {
            if (!rect.Contains(point))
            {
                hint.Flash();
            }
        }
        /// <summary>
        /// Returns true whenever a hint is visible, so the caller ignores the press; only the first
        /// visible hint, checked in the order touchHint, trifingerTip, unTouchTip, is tested. The
        /// first two are centred on the screen in window units, while unTouchTip sits 20 units in
        /// from the bottom-right corner; position uses the hint's Width and Height, and size uses
        /// its wholeHint's actual size.
        /// </summary>
        private bool IfFlash(Point point)
        {
            bool ret = false;
            if (touchHint.Visibility == Visibility.Visible)
            {
                ret = true;
                double left = (screen_width / zoom_scale - touchHint.Width) / 2.0;
                double top = (screen_height / zoom_scale - touchHint.Height) / 2.0;
                Rect touchRect = new Rect(left, top, touchHint.wholeHint.ActualWidth, touchHint.wholeHint.ActualHeight);
                FlashHint(point, touchRect, touchHint);
            }
            else if (trifingerTip.Visibility == Visibility.Visible)
            {
                ret = true;
                double left = (screen_width / zoom_scale - trifingerTip.Width) / 2.0;
                double top = (screen_height / zoom_scale - trifingerTip.Height) / 2.0;
                Rect trifingerRect = new Rect(left, top, trifingerTip.wholeHint.ActualWidth, trifingerTip.wholeHint.ActualHeight);
                FlashHint(point, trifingerRect, trifingerTip);
            }
            else if (unTouchTip.Visibility == Visibility.Visible)
            {
                ret = true;
                double left = screen_width / zoom_scale - unTouchTip.Width - 20;
                double top = screen_height / zoom_scale - unTouchTip.Height - 20;
                Rect unTouchRect = new Rect(left, top, unTouchTip.wholeHint.ActualWidth, unTouchTip.wholeHint.ActualHeight);
                FlashHint(point, unTouchRect, unTouchTip);
            }
            return ret;
        }

        /// <summary>
        /// Used by the input handlers to ignore input while any of the three first-use hints is on
        /// screen.
        /// </summary>
        private bool IsHintExist()
        {
            if (touchHint.Visibility == Visibility.Visible || trifingerTip.Visibility == Visibility.Visible || unTouchTip.Visibility == Visibility.Visible)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Highlights the window at the centre of the screen in window units, then cuts the mask to
        /// its bounds, the same way hovering does in WINDOW mode.
        /// </summary>
        public void ShowWindowSnipper()
        {
            rectMask.StrokeThickness = 0;
            Point point = new Point(screen_width / zoom_scale / 2, screen_height / zoom_scale / 2);
            ctlSnipper.Visibility = Visibility.Visible;            
            IntPtr windowHandle = new WindowInteropHelper(MainWindow.Global_MainWindow).Handle;
            IntPtr wnd = Win32.GetWindowFromPoint((int)Math.Round(point.X * dpi_x_scale), (int)Math.Round(point.Y * dpi_y_scale), windowHandle, true, false);
            DrawWindowEdge(wnd);
            SetMask(ctlSnipper.Margin.Left, ctlSnipper.Margin.Top, ctlSnipper.Margin.Left + ctlSnipper.Width, ctlSnipper.Margin.Top + ctlSnipper.Height);
        }
    }
    
}
