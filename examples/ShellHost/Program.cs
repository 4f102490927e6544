// Does the file manager's part for HwShareMenu: hands it the paths from the command line as the
// selection, asks whether the menu shows, and shows it for a person to click.
// Usage: ShellHost.exe [--click N] PATH...   (--click clicks the N-th item, counted from 0)
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Galvorio.COM.HwShareMenu;

namespace ShellHost
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            List<string> paths = args.ToList();
            int click = -1;
            if (paths.Count > 1 && paths[0] == "--click")
            {
                click = int.Parse(paths[1]);
                paths.RemoveRange(0, 2);
            }

            bool canShow;
            ContextMenuStrip menu = new HwShareMenu().QueryContextMenu(paths, out canShow);
            Console.WriteLine("CanShowMenu: " + canShow);
            if (menu == null)
            {
                return;
            }
            List<ToolStripItem> items = menu.Items.OfType<ToolStripMenuItem>().Cast<ToolStripItem>().ToList();
            for (int i = 0; i < items.Count; i++)
            {
                Console.WriteLine(i + ": " + items[i].Text);
            }

            if (click >= 0)
            {
                items[click].PerformClick();
                Thread.Sleep(2000); // the menu sends on a background task
                return;
            }
            Form form = new Form { Text = "ShellHost", Width = 400, Height = 300 };
            form.Shown += (s, e) => menu.Show(form, 20, 20);
            menu.Closed += (s, e) => { Thread.Sleep(2000); form.Close(); };
            Application.Run(form);
        }
    }
}
