/*
 * Adds a shell context menu for every file type that offers two share actions: one sends the
 * selected files to the paired phone, the other to the share device list. CanShowMenu and
 * CreateMenu each return early when no process named by Settings.SYNERGY_PROCESS_NAME is running.
 * The phone item is added only when the current user's PairPhone2 registry key marks the phone
 * connected, and the share item only when MenuHelper reports plugin support. Each click handler
 * gathers the selected local file paths, joins them with '|' behind a command prefix and sends the
 * message over a named pipe on a background task. Progress is appended as text lines to a fixed
 * log file.
 */
namespace Galvorio.COM.HwShareMenu
{
    using System;
    using System.IO;
    using System.Drawing;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Windows;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using System.Diagnostics;
    using SharpShell.Attributes;
    using SharpShell.SharpContextMenu;
    using Microsoft.Win32;
    using HwShellMenu;
    using System.Threading.Tasks;

    /// <summary>
    /// SharpShell calls CanShowMenu to decide whether to offer the menu for the current selection
    /// and CreateMenu to build it. SelectedItemPaths, supplied by the SharpContextMenu base class,
    /// is the state shared by these checks, the menu and the click handlers.
    /// </summary>
    [ComVisible(true)]
    [COMServerAssociation(AssociationType.AllFiles)]
    public class HwShareMenu : SharpContextMenu
    {
        /// <summary>
        /// Determines whether this instance can a shell context menu,
        /// given the specified selected file list.
        /// </summary>
        /// <returns>returns <c>true</c> if this instance can show shell menu for the specified selected file list; otherwise, <c>false</c>.</returns>
        protected override bool CanShowMenu()
        {
            String strTest = "TEST========CanShowMenu begin" + System.Environment.NewLine;
            System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);

            // With no process of this name running, the menu is hidden before any plugin or file
            // check runs.
            if (System.Diagnostics.Process.GetProcessesByName(Settings.SYNERGY_PROCESS_NAME).Length == 0)
            {
                return false;
            }

            // ret stays false in the first two branches, so an unsupported plugin or the IT
            // version hides the menu after only writing a log line.
            bool ret = false;
            if (MenuHelper.IsMenuSupportPlugin() == false)
            {
                string strTestIsSP = "TEST========IsSP" + System.Environment.NewLine;
                System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTestIsSP);
            }
            else if (MenuHelper.IsITVersion())
            {
                string strTestIsIT = "TEST========IsIT" + System.Environment.NewLine;
                System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTestIsIT);
            }
            else
            {
                // The .exe/.apk filter applies only when the hwa_plugin_myshare plugin reports the
                // specialFileFilter property. One such file anywhere in the selection hides the
                // menu. For example, a.txt plus b.APK returns false because the comparison ignores
                // case.
                if (MenuHelper.IsSupportProperty("hwa_plugin_myshare", "specialFileFilter") && (this.SelectedItemPaths.Count() >= 1))
                {
                    foreach (var path in this.SelectedItemPaths)
                    {
                        var fileInfo = new FileInfo(path);

                        if (string.Equals(fileInfo.Extension, ".exe", StringComparison.CurrentCultureIgnoreCase) ||
                           (string.Equals(fileInfo.Extension, ".apk", StringComparison.CurrentCultureIgnoreCase)))
                        {
                            return false;
                        }
                    }
                }
                // Reached when the filter is off or when no selected file matched it.
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Creates the context menu. This can be a single menu item or a tree of them.
        /// </summary>
        /// <returns>
        /// The context menu for the shell context menu.
        /// </returns>
        protected override ContextMenuStrip CreateMenu()
        {
            String strTest = "TEST========CreateMenu" + System.Environment.NewLine;
            System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);

            // Repeats the process check made in CanShowMenu, since the process can stop between
            // the two calls. Null is returned before any item is built.
            if (System.Diagnostics.Process.GetProcessesByName(Settings.SYNERGY_PROCESS_NAME).Length == 0)
            {
                strTest = "TEST========MessageCenter error" + System.Environment.NewLine;
                System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
                return null;
            }

            var menu = new ContextMenuStrip();

            // The format string from MenuHelper receives the phone name as its first argument, and
            // GetPhoneName supplies a single space when no name is stored.
            var sendToMyPhoneMenu = new ToolStripMenuItem()
            {
                Text = string.Format(MenuHelper.GetHwSharePhoneMenuValue(), GetPhoneName()),
                BackColor = Color.FromArgb(0),
                Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_phone
            };

            var hiShareMenu = new ToolStripMenuItem()
            {
                Text = MenuHelper.GetHwShareMenuValue(),
                BackColor = Color.FromArgb(0),
                Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_hishare
            };

            // Every branch below replaces the images set in the initializers, so those defaults
            // are never shown. Only an exact match with one of the seven scaling steps picks its
            // own icon size. Any other DPI, such as 110 or 288, falls to the 200% images in the
            // final else.
            DpiHelper dpiHelper = new DpiHelper();
            var dpi = dpiHelper.GetDPI();

            if (dpi == DpiHelper.DPI_250)
            {
                sendToMyPhoneMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_phone_250;
                hiShareMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_hishare_250;
            }
            else if (dpi == DpiHelper.DPI_225)
            {
                sendToMyPhoneMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_phone_225;
                hiShareMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_hishare_225;
            }
            else if (dpi == DpiHelper.DPI_200)
            {
                sendToMyPhoneMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_phone_200;
                hiShareMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_hishare_200;
            }
            else if (dpi == DpiHelper.DPI_175)
            {
                sendToMyPhoneMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_phone_175;
                hiShareMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_hishare_175;
            }
            else if (dpi == DpiHelper.DPI_150)
            {
                sendToMyPhoneMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_phone_150;
                hiShareMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_hishare_150;
            }
            else if (dpi == DpiHelper.DPI_125)
            {
                sendToMyPhoneMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_phone_125;
                hiShareMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_hishare_125;
            }
            else if (dpi == DpiHelper.DPI_100)
            {
                sendToMyPhoneMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_phone_100;
                hiShareMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_hishare_100;
            }
            else
            {
                sendToMyPhoneMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_phone_200;
                hiShareMenu.Image = global::Galvorio.COM.HwShareMenu.Properties.Resources.ic_system_popupmenu_hishare_200;
            }
            // The items sit between two separators. If neither condition below holds, the strip
            // contains only the two separators.
            menu.Items.Add(new ToolStripSeparator());

            // The phone item requires the registry to mark the phone connected at the moment the
            // menu is built, and its click handler is attached only then.
            if (isConnected())
            {
                sendToMyPhoneMenu.Click += SendToMyPhone_Click;

                menu.Items.Add(sendToMyPhoneMenu);

                strTest = "TEST========add sendToMyPhoneMenu" + System.Environment.NewLine;
                System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
            }

            // The share item and its handler depend only on MenuHelper.IsSupportPlugin,
            // independent of the phone connection.
            if (MenuHelper.IsSupportPlugin())
            {
                hiShareMenu.Click += HiShareMenu_Click;

                menu.Items.Add(hiShareMenu);

                strTest = "TEST========add hiShareMenu" + System.Environment.NewLine;
                System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
            }

            menu.Items.Add(new ToolStripSeparator());

            return menu;
        }

        /// <summary>
        /// Reads DevName from the current user's PairPhone2 key. The single space is both the
        /// result when the key is missing and the GetValue default when the value is missing.
        /// </summary>
        private String GetPhoneName()
        {
            String PhoneName = " ";
            RegistryKey currentRegKey = Registry.CurrentUser;

            RegistryKey keyHwPairPhone2 = currentRegKey.OpenSubKey(@"SOFTWARE\Galvorio\PCManager\HiShare\PairPhone2", true);
            if (keyHwPairPhone2 != null)
            {
                PhoneName = keyHwPairPhone2.GetValue("DevName", PhoneName).ToString();
                keyHwPairPhone2.Close();
            }
            currentRegKey.Close();

            return PhoneName;
        }

        /// <summary>
        /// Uses the same lookup as isConnected but reads the isPaired value. Only the string "1"
        /// counts, so a missing key, a missing value or any other value such as "0" or "true" gives
        /// false.
        /// </summary>
        private bool isPaired()
        {
            bool bPaired = false;
            RegistryKey currentRegKey = Registry.CurrentUser;

            RegistryKey keyHwPairPhone2 = currentRegKey.OpenSubKey(@"SOFTWARE\Galvorio\PCManager\HiShare\PairPhone2", true);
            if (keyHwPairPhone2 != null)
            {
                var value = keyHwPairPhone2.GetValue("isPaired")?.ToString();
                keyHwPairPhone2.Close();
                if ("1".Equals(value))
                {
                    bPaired = true;
                }
            }
            currentRegKey.Close();

            return bPaired;
        }

        /// <summary>
        /// Treats the phone as connected only when isConnected converts to the string "1". A DWORD
        /// 1 also converts to "1", while a missing key or value yields false.
        /// </summary>
        private bool isConnected()
        {
            bool bConnected = false;
            RegistryKey currentRegKey = Registry.CurrentUser;

            RegistryKey keyHwPairPhone2 = currentRegKey.OpenSubKey(@"SOFTWARE\Galvorio\PCManager\HiShare\PairPhone2", true);
            if (keyHwPairPhone2 != null)
            {
                var value = keyHwPairPhone2.GetValue("isConnected")?.ToString();
                keyHwPairPhone2.Close();
                if ("1".Equals(value))
                {
                    bConnected = true;
                }
            }
            currentRegKey.Close();

            return bConnected;
        }

        /// <summary>
        /// Builds a HWSHARE_DEVICES message from the selection and hands it to the share pipe. An
        /// exception raised inside the try, before the task starts, ends in the catch, which writes
        /// one ERROR line.
        /// </summary>
        private void HiShareMenu_Click(object sender, EventArgs e)
        {
            String strTest = "TEST========HiShareMenu_Click" + System.Environment.NewLine;
            System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);

            try
            {
                // An empty or null selection sends nothing.
                if ((null == this.SelectedItemPaths) || (0 == this.SelectedItemPaths.Count()))
                {
                    strTest = "TEST========SelectedItemPaths no use" + System.Environment.NewLine;
                    System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
                    return;
                }

                string pipeMsg = string.Empty;

                foreach (var path in this.SelectedItemPaths)
                {
                    // One network path cancels the whole send, including any local files already
                    // collected.
                    if (Shlwapi.PathIsNetworkPath(path))
                    {
                        strTest = "TEST========PathIsNetworkPath" + System.Environment.NewLine;
                        System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
                        return;
                    }

                    // Folders are logged and skipped, so a selection of only folders reaches the
                    // "2.2" branch and sends nothing.
                    if (Shlwapi.PathIsDirectory(path))
                    {
                        strTest = "TEST========PathIsDirectory" + System.Environment.NewLine;
                        System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
                    }
                    else
                    {
                        var fileInfo = new FileInfo(path);

                        // .lnk and .url shortcuts are skipped rather than sent. Here the extension
                        // comparison is ordinal and ignores case.
                        if (string.Equals(fileInfo.Extension, ".lnk", StringComparison.OrdinalIgnoreCase) || string.Equals(fileInfo.Extension, ".url", StringComparison.OrdinalIgnoreCase))
                        {
                            strTest = "TEST========.lnk or .url" + System.Environment.NewLine;
                            System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
                        }
                        else if (String.IsNullOrEmpty(pipeMsg))
                        {
                            strTest = "TEST========string.IsNullOrEmpty 1.1" + System.Environment.NewLine;
                            System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
                            pipeMsg = path;
                        }
                        else
                        {
                            // Each new path goes in front, so the list comes out reversed:
                            // selecting a, b and c in that order yields "c|b|a".
                            pipeMsg = String.Join("|", new String[] { path, pipeMsg });
                        }
                    }
                }

                if (!String.IsNullOrEmpty(pipeMsg))
                {
                    // For example, with a then b selected, the message becomes
                    // "HWSHARE_DEVICES?b|a".
                    pipeMsg = String.Format("HWSHARE_DEVICES?{0}", pipeMsg);
                    var pipeClient = new PipeClient();
                    // The send runs on a thread-pool task, so the click returns at once. The 1000
                    // argument is passed through to PipeClient.Send, and exceptions thrown inside
                    // the task do not reach the surrounding catch.
                    Task.Run(() =>
                    {
                        strTest = "TEST========Send!" + System.Environment.NewLine;
                        System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
                        pipeClient.Send(pipeMsg, Settings.SYSNERGY_HWSHARE_PIPENAME, 1000);
                        strTest = "TEST========Send OK!" + System.Environment.NewLine;
                        System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
                    });
                }
                else
                {
                    strTest = "TEST========string.IsNullOrEmpty 2.2" + System.Environment.NewLine;
                    System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
                }
            }
            catch (Exception)
            {
                strTest = "TEST========ERROR" + System.Environment.NewLine;
                System.IO.File.AppendAllText("C:\\ProgramData\\Comms\\PCManager\\log\\HWShareMenu.txt", strTest);
            }
        }

        /// <summary>
        /// Applies the same collection rules as HiShareMenu_Click: an empty selection sends
        /// nothing, a network path aborts, folders and shortcuts are skipped, and paths are joined
        /// in reverse order. It differs in using the HWSHARE_PHONE prefix, writing no log lines and
        /// swallowing exceptions silently.
        /// </summary>
        private void SendToMyPhone_Click(object sender, EventArgs e)
        {
            try
            {
                if ((null == this.SelectedItemPaths) || (0 == this.SelectedItemPaths.Count()))
                {
                    return;
                }

                string pipeMsg = string.Empty;
                foreach (var path in this.SelectedItemPaths)
                {
                    if (Shlwapi.PathIsNetworkPath(path))
                    {
                        return;
                    }

                    if (!Shlwapi.PathIsDirectory(path))
                    {
                        var fileInfo = new FileInfo(path);

                        if (string.Equals(fileInfo.Extension, ".lnk", StringComparison.OrdinalIgnoreCase) || string.Equals(fileInfo.Extension, ".url", StringComparison.OrdinalIgnoreCase))
                        {
                            //ignore lnk and url fiels
                        }
                        else if (String.IsNullOrEmpty(pipeMsg))
                        {
                            pipeMsg = path;
                        }
                        else
                        {
                            pipeMsg = string.Join("|", new string[] { path, pipeMsg });
                        }
                    }
                }


                if (!String.IsNullOrEmpty(pipeMsg))
                {
                    // For example, selecting x.jpg then y.pdf sends "HWSHARE_PHONE?y.pdf|x.jpg" to
                    // the same pipe name the share item uses.
                    pipeMsg = String.Format("HWSHARE_PHONE?{0}", pipeMsg);
                    var pipeClient = new PipeClient();
                    Task.Run(() =>
                    {
                        pipeClient.Send(pipeMsg, Settings.SYSNERGY_HWSHARE_PIPENAME, 1000);
                    });
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
