using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galvorio.COM.HwShareMenu;
using Microsoft.Win32;

namespace Program.Tests
{
    // Runs the host service stand-in (out/MBAMessageCenter) and collects what it prints.
    public static class HostStandIn
    {
        static Process process;
        static readonly BlockingCollection<string> lines = new BlockingCollection<string>();

        static HostStandIn()
        {
            // What the service's install leaves: the log folder, and the product's plug-in settings.
            Directory.CreateDirectory("C:/ProgramData/Comms/PCManager/log");
            Environment.SetEnvironmentVariable("UTIL_SUPPORT_PLUGINS", "hwa_plugin_myshare,supportfileshare");
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
        }

        public static void Start()
        {
            if (process != null) return;
            string dir = Path.Combine(Path.GetDirectoryName(typeof(HostStandIn).Assembly.Location), "..", "MBAMessageCenter");
            process = Process.Start(new ProcessStartInfo(Path.Combine(dir, "MBAMessageCenter"), "\"" + Path.Combine(dir, "MBAMessageCenter.exe") + "\" --dev-name TestPhone --connected 1")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            NextLine();
        }

        public static void Stop()
        {
            if (process == null) return;
            process.Kill();
            process.WaitForExit();
            process = null;
        }

        public static string NextLine()
        {
            string line;
            return lines.TryTake(out line, 5000) ? line : null;
        }

        public static ContextMenuStrip QueryMenu(out bool canShow, params string[] paths)
        {
            return new HwShareMenu().QueryContextMenu(paths, out canShow);
        }

        public static void SetLanguage(string localeName)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Control Panel\International"))
            {
                key.SetValue("LocaleName", localeName);
            }
            // The menu texts are kept in SynergyRunning.ini; start each language from none.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HwSynergy", "SynergyRunning.ini"));
        }
    }
}
