/*
 * Starts the capture tool from its command-line arguments. On startup it installs a last-chance
 * error handler and ends any other running copy. It then merges the interface-language dictionary
 * and reads the arguments into the static capture settings. Two arguments show the main window for
 * a capture. Three arguments start a touch capture that first hides the current foreground window,
 * and one argument opens a calculator or editor; anything else exits.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Media;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows.Threading;
using log4net;
using ScreenSnipper.Common;

namespace ScreenSnipper
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {

        /// <summary>
        /// Set at startup from the first argument: \f, \r, \w, \t and \a map to FULLSCREEN,
        /// RECTANGLE, WINDOW, TOUCH and ARBITARY.
        /// </summary>
        public enum CAPTURE_TYPE
        {
            RECTANGLE,
            WINDOW,
            FULLSCREEN,
            ARBITARY,
            TOUCH
        }

        private ILog logger = LogManager.GetLogger(typeof(App));

        public bool hasHide = false;

        private Mutex mutex;

        /// <summary>
        /// Set only when the language resolves to AR-SA, so right-to-left layout is requested for
        /// that language alone.
        /// </summary>
        public static bool reverseDirection = false;

        /// <summary>
        /// Stays WINDOW when a two-argument call gives an unrecognised mode letter.
        /// </summary>
        public static CAPTURE_TYPE capture_type = CAPTURE_TYPE.WINDOW;

        public static string image_path = "d:\\capture_{0}.bmp";

        public static string tempPicPath = string.Empty;

        /// <summary>
        /// Holds the window JumpOutFullScreen found in the foreground, or zero when that window was
        /// this app's main window.
        /// </summary>
        public static IntPtr foreWnd = IntPtr.Zero;
        /// <summary>
        /// Returns the first process with the same name but a different Id whose main module path
        /// equals the executing assembly's path (forward slashes turned to backslashes); otherwise
        /// null.
        /// </summary>
        public static Process GetRunningInstance()
        {
            Process currentProcess = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
            {
                if (process.Id != currentProcess.Id
                    && Assembly.GetExecutingAssembly().Location.Replace("/", @"\") == process.MainModule.FileName)
                {
                    return process;
                }
            }
            return null;
        }

        /// <summary>
        /// Any exception that reaches the dispatcher is logged by message only and marked handled,
        /// and the application then shuts down.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            logger.Error("unknown error:" + e.Exception.Message);
            e.Handled = true;
            Shutdown();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Util.InitCpluLogger();
            DispatcherUnhandledException += new System.Windows.Threading.DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            logger.Debug("Application_Startup");
            // Another running copy is killed before any argument is read, so only the newest
            // invocation keeps running.
            Process process = GetRunningInstance();
            if (process != null)
            {
                process.Kill();
            }
            this.LoadLanguageResource();
            logger.Debug("输入参数个数为" + e.Args.Length);
            for (int i = 0; i < e.Args.Length; i++)
            {
                logger.Debug("e.Args[i]=" + e.Args[i]);
            }
            
            // The mode letters are compared after ToLower, so \F and \f both select full screen.
            if (e.Args.Length == 2)
            {
                if (e.Args[0].ToLower() == "\\f")
                {
                    capture_type = CAPTURE_TYPE.FULLSCREEN;
                }
                else if (e.Args[0].ToLower() == "\\r")
                {
                    capture_type = CAPTURE_TYPE.RECTANGLE;
                }
                else if (e.Args[0].ToLower() == "\\w")
                {
                    capture_type = CAPTURE_TYPE.WINDOW;
                }
                else if (e.Args[0].ToLower() == "\\t")
                {
                    capture_type = CAPTURE_TYPE.TOUCH;
                }
                else if (e.Args[0].ToLower() == "\\a")
                {
                    capture_type = CAPTURE_TYPE.ARBITARY;
                }
                // The second argument is stored as the save path whether or not the mode letter
                // was recognised.
                image_path = e.Args[1];
                MainWindow mw = new MainWindow();
                mw.Show();

                // The new window is pushed to the foreground and focused by both WPF and Win32
                // calls, and the SetForegroundWindow result is only logged.
                bool flag = Win32.SetForegroundWindow((new WindowInteropHelper(ScreenSnipper.MainWindow.Global_MainWindow)).Handle);
                logger.Debug("SetForegroundWindow res is" + flag.ToString());               
                Win32.SetWindowUp((new WindowInteropHelper(ScreenSnipper.MainWindow.Global_MainWindow)).Handle);
                mw.Focus();
                Win32.SetFocus((new WindowInteropHelper(mw)).Handle);
                logger.Debug("window has show");
                
            }
            else if (e.Args.Length == 3)
            {
                // Three arguments are accepted only for touch mode, and any other first argument
                // exits at once.
                if (e.Args[0].ToLower() == "\\t")
                {
                    // A missing or unplayable sound is logged and ignored, so the capture still
                    // goes ahead.
                    try
                    {
                        SoundPlayer playMe = new SoundPlayer(@"C:\Program Files\Galvorio\PCManager\res\audio\TriFinger\camera.wav");
                        playMe.Play();
                    }
                    catch (Exception ex)
                    {
                        logger.Error("SoundPlayer crash,error is " + ex.Message);
                    }
                    capture_type = CAPTURE_TYPE.TOUCH;
                    // The third argument goes to tempPicPath and the second to image_path.
                    tempPicPath = e.Args[2];
                    image_path = e.Args[1];
                    MainWindow mw = new MainWindow();
                    mw.Show();

                    logger.Debug("window has show");
                    // The window found in the foreground is hidden here, and the window is then
                    // shown and focused again.
                    JumpOutFullScreen();
                    mw.Show();
                    mw.Focus();
                }
                else
                {
                    // Environment.Exit ends the process immediately, without the normal WPF
                    // shutdown.
                    Environment.Exit(0);
                }
            }
            else if (e.Args.Length == 1)
            {
                // A single \c or \n starts the calculator or Notepad and then exits, so no capture
                // window is ever created.
                if (e.Args[0].ToLower() == "\\c")
                {
                    Process.Start("calc");
                    Environment.Exit(0);
                }
                else if (e.Args[0].ToLower() == "\\n")
                {
                    Process.Start("notepad");
                    Environment.Exit(0);
                }
                else
                {
                    Environment.Exit(0);
                }

            }
            else
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 加载语言资源文件
        /// </summary>
        private void LoadLanguageResource()
        {
            logger.Debug("LoadLanguageResource");
            // For example, "ar_sa" becomes "AR-SA", which turns on reverseDirection and loads
            // language/AR-SA.xaml.
            string lan = ScreenSnipper.Common.Util.GetCurrentLanguage();
            lan = lan.Replace('_', '-');
            lan = lan.ToUpper();
            if (lan == "AR-SA")
            {
                reverseDirection = true;
            }
            logger.Debug("language is " + lan);
            ResourceDictionary languageResources = null;
            try
            {
                languageResources = Application.LoadComponent(new Uri("language/" + lan + ".xaml", System.UriKind.Relative)) as ResourceDictionary;
            }
            catch (Exception)
            {
                // Any failure to load the language-specific file falls back to language/root.xaml.
                languageResources = Application.LoadComponent(new Uri("language/root.xaml", System.UriKind.Relative)) as ResourceDictionary;
            }

            if (languageResources != null)
            {
                // Existing merged dictionaries are cleared first, so only one language dictionary
                // supplies the resources.
                if (this.Resources.MergedDictionaries.Count > 0)
                {
                    this.Resources.MergedDictionaries.Clear();
                }

                this.Resources.MergedDictionaries.Add(languageResources);
            }
        }

        private void JumpOutFullScreen()
        {
            WindowInteropHelper mainWindowInteropHelper = new WindowInteropHelper(ScreenSnipper.MainWindow.Global_MainWindow);
            IntPtr deskWnd = Win32.GetDesktopWindow();
            // foreWnd is recorded before the checks, so on the desktop and Progman/SysListView32
            // early returns it keeps that handle rather than zero.
            foreWnd = Win32.GetForegroundWindow();
            if (foreWnd == deskWnd)
            {
                return;
            }

            String foreClassName = Win32.GetClassName(foreWnd);                  
            String deskClassName = Win32.GetClassName(deskWnd);
            logger.Debug("desk classname=" + deskClassName);
            logger.Debug("foreWnd classname=" + foreClassName);
            // Progman and SysListView32 are window classes of the Windows desktop shell, so the
            // desktop is never hidden.
            if (foreClassName == "Progman" || foreClassName == "SysListView32")
            {
                return;
            }
            if (mainWindowInteropHelper.Handle != foreWnd)
            {
                if(foreWnd == IntPtr.Zero)
                {
                    logger.Debug("foreWnd == IntPtr.Zero");
                    return;
                }
                // Any foreground window that is not this app's main window is hidden with SW_HIDE;
                // its handle stays in foreWnd.
                int ret = Win32.ShowWindow(foreWnd, Win32.SW_HIDE);
                logger.Debug("ShowWindow SW_HIDE ret=" + ret.ToString());
            }
            else
            {
                foreWnd = IntPtr.Zero;
                logger.Debug("foreWnd=thisWnd");
            }
            
        }

        /// <summary>
        /// 是否以管理员权限运行
        /// </summary>
        private bool IsAdministrator()
        {
            // Returns true when the current Windows identity is in the built-in Administrators
            // role.
            WindowsIdentity current = WindowsIdentity.GetCurrent();
            WindowsPrincipal windowsPrincipal = new WindowsPrincipal(current);
            return windowsPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }


    }
}
