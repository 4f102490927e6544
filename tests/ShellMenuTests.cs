using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HwShellMenu;
using HwShellMenu.Common;
using HwShellMenu.Localization;
using HwShellMenu.Localization.LanguageSource;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    public class ShellMenuTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ShellMenuTests()
        {
            Directory.CreateDirectory(dir);
            HostStandIn.SetLanguage("en-US");
            HostStandIn.Start();
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        string NewFile(string name)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, name);
            return path;
        }

        [Fact]
        public void MenuTextsComeFromTheLanguageFileOrFallBackToEnglish()
        {
            HostStandIn.SetLanguage("zh-SG");
            Assert.Equal("zh-CN", LocalizationResourceHelper.GetCurrentLanguage());
            Assert.Equal("发送到附近设备", MenuHelper.GetHwShareMenuValue());
            Assert.Equal("发送到“{0}”", MenuHelper.GetHwSharePhoneMenuValue());

            HostStandIn.SetLanguage("fr-FR");
            Assert.Equal("Send to nearby devices", MenuHelper.GetHwShareMenuValue());
            Assert.Equal("Send to \"{0}\"", MenuHelper.GetHwSharePhoneMenuValue());
        }

        [Fact]
        public void ImportedLanguageFileReadsBack()
        {
            string path = Path.Combine(dir, "de-DE.xml");
            LocalizationList written = new LocalizationList
            {
                LanguageCode = "de-DE",
                LocalizationItem = new[] { new LocalizationItem { LocalizationItemType = LocalizationItemType.String, Key = "HW_SHELL_MENU_HWSHARE", Value = "An Geräte in der Nähe senden" } },
            };
            TranslationImportManager.WriteLocalizationFile(written, path);

            LocalizationList read = SerializerHelper.DeSerializeXML<LocalizationList>(path);
            read.BuildDictLocalization();
            Assert.Equal("de-DE", read.LanguageCode);
            Assert.Equal("An Geräte in der Nähe senden", read.DictLocalization["HW_SHELL_MENU_HWSHARE"]);
        }

        [Fact]
        public void MenuShowsOnlyWithTheHostRunningAndNoFilteredFile()
        {
            bool canShow;
            ContextMenuStrip menu = HostStandIn.QueryMenu(out canShow, NewFile("a.txt"), NewFile("b.txt"));
            Assert.True(canShow);
            Assert.Equal(new[] { "Send to \"TestPhone\"", "Send to nearby devices" }, menu.Items.OfType<ToolStripMenuItem>().Select(i => i.Text));

            Environment.SetEnvironmentVariable("UTIL_SUPPORT_PROPERTIES", "hwa_plugin_myshare:specialFileFilter");
            HostStandIn.QueryMenu(out canShow, NewFile("a.txt"), NewFile("setup.EXE"));
            Assert.False(canShow);
            Environment.SetEnvironmentVariable("UTIL_SUPPORT_PROPERTIES", null);
            HostStandIn.QueryMenu(out canShow, NewFile("setup.exe"));
            Assert.True(canShow);

            // A paired phone's key without its name and connection values: no phone item.
            using (RegistryKey pairPhone = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Galvorio\PCManager\HiShare\PairPhone2", true))
            {
                pairPhone.DeleteValue("DevName");
                pairPhone.DeleteValue("isConnected");
            }
            menu = HostStandIn.QueryMenu(out canShow, NewFile("a.txt"));
            Assert.Equal(new[] { "Send to nearby devices" }, menu.Items.OfType<ToolStripMenuItem>().Select(i => i.Text));

            HostStandIn.Stop();
            Assert.Null(HostStandIn.QueryMenu(out canShow, NewFile("a.txt")));
            Assert.False(canShow);
        }

        [Theory]
        [InlineData(0, "HWSHARE_PHONE")]
        [InlineData(1, "HWSHARE_DEVICES")]
        public void ClickSendsTheFilesAndSkipsFoldersAndLinks(int item, string message)
        {
            string a = NewFile("a.txt"), b = NewFile("b.txt");
            bool canShow;
            ContextMenuStrip menu = HostStandIn.QueryMenu(out canShow, a, dir, NewFile("c.lnk"), b);

            menu.Items.OfType<ToolStripMenuItem>().ElementAt(item).PerformClick();

            Assert.Equal(message + "?" + b + "|" + a, HostStandIn.NextLine());
        }

        [Fact]
        public void NetworkPathStopsTheSend()
        {
            bool canShow;
            ContextMenuStrip menu = HostStandIn.QueryMenu(out canShow, NewFile("a.txt"), @"\\server\share\b.txt");

            menu.Items.OfType<ToolStripMenuItem>().Last().PerformClick();

            Assert.Null(HostStandIn.NextLine());
        }
    }
}
