/*
 * Answers feature queries through the native Util.dll and builds the localized text for the shell
 * menu entries. Util.dll is taken from the parent of the directory that holds this assembly. Each
 * Is* method loads it, calls one export and frees it again, so no library handle outlives a call.
 * The three Get*MenuValue methods combine LocalizationResourceHelper with a cache in the
 * Localization section of SynergyRunning.ini. The two send methods share the CURRENT_LANGUAGE and
 * HW_SHELL_FIRST_TAG keys, so one method's writes affect the other's next decision.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using HwShellMenu.Localization;

namespace HwShellMenu
{
    public static class MenuHelper
    {
        /// <summary>
        /// Strings are passed as ANSI by default, which matches the A suffix of LoadLibraryExA.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern IntPtr LoadLibraryExA(string lpLibFileName, IntPtr hFile, uint dwFlags);

        [DllImport("Kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr dlladdress);

        [DllImport("Kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        /// <summary>
        /// Names of Util.dll and its exports. The two plugin names are the values passed to
        /// GetSupportPlugin.
        /// </summary>
        private static string DLL_NAME_UTIL = "Util.dll";
        private static string FUNC_NAME_GETSUPPORTPLUGIN = "GetSupportPlugin";
        private static string FUNC_NAME_ISITVERSION = "JudgeITVersion";
        private static string PLUGIN_NAME_MYSHARE = "hwa_plugin_myshare";
        private static string PLUGIN_NAME_FILESHARE = "supportfileshare";
        private static string FUNC_NAME_ISSUPPORTPROPERTY = "IsSupportProperty";

        /// <summary>
        /// Only this delegate declares cdecl. The other two use the default convention for
        /// unmanaged function pointers, which has to match how Util.dll exports them.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate int funGetSupportPlugin(string strMsg);
        public delegate int funIsItVersion();
        public delegate int funIsSupportProperty(string strPlugin, string strProperty);

        /// <summary>
        /// Returns true only when GetSupportPlugin reports both the MyShare plugin and the
        /// file-share plugin. The second query runs only after the first one succeeds. A missing
        /// DLL or missing export yields false.
        /// </summary>
        public static bool IsSupportPlugin()
        {
            bool bFlag = false;
            DirectoryInfo pMainDir = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
            // For example, an assembly at C:\App\Shell\HwShellMenu.dll gives C:\App\Util.dll.
            string selfPath = pMainDir.Parent.Parent.FullName;
            string dllFullPath = selfPath + System.IO.Path.DirectorySeparatorChar + DLL_NAME_UTIL;

            // 0x00000008 is LOAD_WITH_ALTERED_SEARCH_PATH, so the directory of Util.dll is
            // searched for the libraries it depends on.
            IntPtr hLib = LoadLibraryExA(dllFullPath, IntPtr.Zero, 0x00000008);
            if (!hLib.Equals(IntPtr.Zero))
            {
                IntPtr pFunc = GetProcAddress(hLib, FUNC_NAME_GETSUPPORTPLUGIN);
                if (pFunc.Equals(IntPtr.Zero))
                {
                    FreeLibrary(hLib);
                    return bFlag;
                }
                funGetSupportPlugin getSupportPlugin = Marshal.GetDelegateForFunctionPointer(pFunc, typeof(funGetSupportPlugin)) as funGetSupportPlugin;

                // Only the low byte of the int result counts. A result of 1 reads as true, but
                // 0x100 casts to 0 and reads as false.
                bFlag = (byte)getSupportPlugin( PLUGIN_NAME_MYSHARE ) != 0;
                if (bFlag)
                {
                    bFlag = (byte)getSupportPlugin(PLUGIN_NAME_FILESHARE) != 0;
                }
                FreeLibrary(hLib);
            }

            return bFlag;
        }

        /// <summary>
        /// Uses the same load-and-query sequence as IsSupportPlugin but checks only the MyShare
        /// plugin.
        /// </summary>
        public static bool IsMenuSupportPlugin()
        {
            bool bFlag = false;
            DirectoryInfo pMainDir = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
            string selfPath = pMainDir.Parent.Parent.FullName;
            string dllFullPath = selfPath + System.IO.Path.DirectorySeparatorChar + DLL_NAME_UTIL;

            IntPtr hLib = LoadLibraryExA(dllFullPath, IntPtr.Zero, 0x00000008);
            if (!hLib.Equals(IntPtr.Zero))
            {
                IntPtr pFunc = GetProcAddress(hLib, FUNC_NAME_GETSUPPORTPLUGIN);
                if (pFunc.Equals(IntPtr.Zero))
                {
                    FreeLibrary(hLib);
                    return bFlag;
                }
                funGetSupportPlugin getSupportPlugin = Marshal.GetDelegateForFunctionPointer(pFunc, typeof(funGetSupportPlugin)) as funGetSupportPlugin;

                bFlag = (byte)getSupportPlugin(PLUGIN_NAME_MYSHARE) != 0;

                FreeLibrary(hLib);
            }

            return bFlag;
        }

        /// <summary>
        /// Passes both strings to the IsSupportProperty export. Returns false when the DLL or the
        /// export cannot be found.
        /// </summary>
        public static bool IsSupportProperty(string strPlugin, string strProperty)
        {
            bool bFlag = false;
            DirectoryInfo pMainDir = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
            string selfPath = pMainDir.Parent.Parent.FullName;
            string dllFullPath = selfPath + System.IO.Path.DirectorySeparatorChar + DLL_NAME_UTIL;

            IntPtr hLib = LoadLibraryExA(dllFullPath, IntPtr.Zero, 0x00000008);
            if (!hLib.Equals(IntPtr.Zero))
            {
                IntPtr pFunc = GetProcAddress(hLib, FUNC_NAME_ISSUPPORTPROPERTY);
                if (pFunc.Equals(IntPtr.Zero))
                {
                    FreeLibrary(hLib);
                    return bFlag;
                }
                funIsSupportProperty isSupportProperty = Marshal.GetDelegateForFunctionPointer(pFunc, typeof(funIsSupportProperty)) as funIsSupportProperty;

                bFlag = (byte)isSupportProperty(strPlugin, strProperty) != 0;

                FreeLibrary(hLib);
            }

            return bFlag;
        }

        /// <summary>
        /// Returns the low byte of JudgeITVersion's result as a flag. The early return after a
        /// successful load still frees the library.
        /// </summary>
        public static bool IsITVersion()
        {
            DirectoryInfo pMainDir = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
            string selfPath = pMainDir.Parent.Parent.FullName;
            string dllFullPath = selfPath + System.IO.Path.DirectorySeparatorChar + DLL_NAME_UTIL;

            IntPtr hLib = LoadLibraryExA(dllFullPath, IntPtr.Zero, 0x00000008);
            if (hLib.Equals(IntPtr.Zero))
                return false;

            IntPtr pFunc = GetProcAddress(hLib, FUNC_NAME_ISITVERSION);
            if (pFunc.Equals(IntPtr.Zero))
            {
                FreeLibrary(hLib);
                return false;
            }

            funIsItVersion isItVersion = Marshal.GetDelegateForFunctionPointer(pFunc, typeof(funIsItVersion)) as funIsItVersion;
                
            bool bFlag = (byte)isItVersion() != 0;

            FreeLibrary(hLib);

            return bFlag;
        }
    
        // Get localized menu text for sending to nearby devices.
        public static string GetHwShareMenuValue()
        {
            // Default value.
            string strMenu = Settings.DEFAULT_VALUE_HWSHARE;

            try
            {
                // The language is read from the registry on every call, so a change of the Windows
                // locale shows up on the next call.
                string currentLan = LocalizationResourceHelper.GetCurrentLanguage();
                // The return value is unused, but this call loads and caches the list that
                // GetLocalizationValue reads below. Without it, every lookup would return the
                // default.
                LocalizationList language = LocalizationResourceHelper.GetLocalizationList();

                IniFile running_ini = new IniFile(Settings.SYNERGY_APPDATA_INI_NAME);
                if (!running_ini.IsExistINI())
                {
                    // cmd /u writes the echo output as Unicode, which creates the AppData
                    // HwSynergy file containing a blank line. WaitForExit in RunCMD ensures the
                    // command has finished before the next existence check.
                    MenuHelper.RunCMD("/u /c echo.>\"%AppData%\\HwSynergy\\SynergyRunning.ini\"");
                }
                else if (MenuHelper.GetEncoding(running_ini.IniPath) != System.Text.Encoding.Unicode)
                {
                    // A file that GetEncoding does not report as UTF-16LE is deleted and then
                    // recreated the same way.
                    System.IO.File.Delete(running_ini.IniPath);
                    MenuHelper.RunCMD("/u /c echo.>\"%AppData%\\HwSynergy\\SynergyRunning.ini\"");
                }
                if (!running_ini.IsExistINI())
                {
                    // This is the fallback when cmd could not create the file. CreateFile also
                    // makes any missing parent folder.
                    MenuHelper.CreateFile(running_ini.IniPath);
                }
                if (!running_ini.IsExistINI())
                {
                    // Without an INI file there is nowhere to cache the text, so the default is
                    // returned.
                    return strMenu;
                }

                // On a cache miss, the localized text is written together with the language it
                // belongs to and HW_SHELL_FIRST_TAG set to "1".
                if (!running_ini.KeyExists(Settings.SYNERGY_INI_KEY_HWSHARE_MENU, Settings.SYNERGY_INI_SECTION_LOCALIZATION))
                {
                    strMenu = LocalizationResourceHelper.GetLocalizationValue("HW_SHELL_MENU_HWSHARE", Settings.DEFAULT_VALUE_HWSHARE);
                    running_ini.Write(Settings.SYNERGY_INI_KEY_HWSHARE_MENU, strMenu, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                    running_ini.Write(Settings.SYNERGY_INI_KEY_CURRENT_LANGUAGE, currentLan, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                    running_ini.Write(Settings.SYNERGY_INI_KEY_FIRST_TAG, "1", Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                }
                else
                {
                    // The cached text is used only when the stored language matches and the tag is
                    // "0". The first call writes tag "1". The next call sees "1", looks the text
                    // up again and writes "0". From the third call on, with an unchanged language,
                    // the INI value is returned. A language change repeats the lookup.
                    if (currentLan == running_ini.Read(Settings.SYNERGY_INI_KEY_CURRENT_LANGUAGE, Settings.SYNERGY_INI_SECTION_LOCALIZATION)
                        && "0" == running_ini.Read(Settings.SYNERGY_INI_KEY_FIRST_TAG, Settings.SYNERGY_INI_SECTION_LOCALIZATION))
                    {
                        strMenu = running_ini.Read(Settings.SYNERGY_INI_KEY_HWSHARE_MENU, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                    }
                    else
                    {
                        strMenu = LocalizationResourceHelper.GetLocalizationValue("HW_SHELL_MENU_HWSHARE", Settings.DEFAULT_VALUE_HWSHARE);
                        running_ini.Write(Settings.SYNERGY_INI_KEY_HWSHARE_MENU, strMenu, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                        running_ini.Write(Settings.SYNERGY_INI_KEY_CURRENT_LANGUAGE, currentLan, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                        running_ini.Write(Settings.SYNERGY_INI_KEY_FIRST_TAG, "0", Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                    }
                }
            }
            catch (System.Exception)
            {
                // On any error, the text comes from the localization list that is already cached,
                // or else from the default.
                try
                {
                    strMenu = LocalizationResourceHelper.GetLocalizationValue("HW_SHELL_MENU_HWSHARE", Settings.DEFAULT_VALUE_HWSHARE);
                }
                catch(System.Exception) { }
            }

            // Any text containing '?' is replaced by the default, whether it came from the INI
            // file or from the list.
            if (strMenu.IndexOf("?") != -1)
            {
                strMenu = Settings.DEFAULT_VALUE_HWSHARE;
            }

            return strMenu;
        }

        // Get localized menu text for sending to the connected phone.
        public static string GetHwSharePhoneMenuValue()
        {
            // Default value.
            string strMenu = Settings.DEFAULT_VALUE_HWSHARE_MYPHONE;

            // Follows the same flow as GetHwShareMenuValue, using the HW_SHELL_MENU_MYPHONE key
            // and its default. It writes the same CURRENT_LANGUAGE and HW_SHELL_FIRST_TAG keys, so
            // a tag of "0" written by either method lets the other return its own cached text.
            try
            {
                string currentLan = LocalizationResourceHelper.GetCurrentLanguage();
                LocalizationList language = LocalizationResourceHelper.GetLocalizationList();

                IniFile running_ini = new IniFile(Settings.SYNERGY_APPDATA_INI_NAME);
                if (!running_ini.IsExistINI())
                {
                    MenuHelper.RunCMD("/u /c echo.>\"%AppData%\\HwSynergy\\SynergyRunning.ini\"");
                }
                else if (MenuHelper.GetEncoding(running_ini.IniPath) != System.Text.Encoding.Unicode)
                {
                    System.IO.File.Delete(running_ini.IniPath);
                    MenuHelper.RunCMD("/u /c echo.>\"%AppData%\\HwSynergy\\SynergyRunning.ini\"");
                }
                if (!running_ini.IsExistINI())
                {
                    MenuHelper.CreateFile(running_ini.IniPath);
                }
                if (!running_ini.IsExistINI())
                {
                    return strMenu;
                }

                if (!running_ini.KeyExists(Settings.SYNERGY_INI_KEY_HWSHARE_PHONE_MENU, Settings.SYNERGY_INI_SECTION_LOCALIZATION))
                {
                    // For example, when no list is loaded, this stores "Send to \"{0}\"" with the
                    // placeholder still in it.
                    strMenu = LocalizationResourceHelper.GetLocalizationValue("HW_SHELL_MENU_MYPHONE", Settings.DEFAULT_VALUE_HWSHARE_MYPHONE);
                    running_ini.Write(Settings.SYNERGY_INI_KEY_HWSHARE_PHONE_MENU, strMenu, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                    running_ini.Write(Settings.SYNERGY_INI_KEY_CURRENT_LANGUAGE, currentLan, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                    running_ini.Write(Settings.SYNERGY_INI_KEY_FIRST_TAG, "1", Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                }
                else
                {
                    if (currentLan == running_ini.Read(Settings.SYNERGY_INI_KEY_CURRENT_LANGUAGE, Settings.SYNERGY_INI_SECTION_LOCALIZATION)
                        && "0" == running_ini.Read(Settings.SYNERGY_INI_KEY_FIRST_TAG, Settings.SYNERGY_INI_SECTION_LOCALIZATION))
                    {
                        strMenu = running_ini.Read(Settings.SYNERGY_INI_KEY_HWSHARE_PHONE_MENU, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                    }
                    else
                    {
                        strMenu = LocalizationResourceHelper.GetLocalizationValue("HW_SHELL_MENU_MYPHONE", Settings.DEFAULT_VALUE_HWSHARE_MYPHONE);
                        running_ini.Write(Settings.SYNERGY_INI_KEY_HWSHARE_PHONE_MENU, strMenu, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                        running_ini.Write(Settings.SYNERGY_INI_KEY_CURRENT_LANGUAGE, currentLan, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                        running_ini.Write(Settings.SYNERGY_INI_KEY_FIRST_TAG, "0", Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                    }
                }
            }
            catch (System.Exception)
            {
                try
                {
                    strMenu = LocalizationResourceHelper.GetLocalizationValue("HW_SHELL_MENU_MYPHONE", Settings.DEFAULT_VALUE_HWSHARE_MYPHONE);
                }
                catch (System.Exception) { }
            }

            if (strMenu.IndexOf("?") != -1)
            {
                strMenu = Settings.DEFAULT_VALUE_HWSHARE_MYPHONE;
            }

            return strMenu;
        }

        // Get localized menu text which is about Windows Portable Device.
        public static string GetMTPMenuValue()
        {
            // Default value.
            string strMenu = Settings.DEFAULT_VALUE_MTP;

            // Unlike the send methods, this method neither creates the INI file nor loads a
            // localization list. Its lookups return translated text only after another call has
            // loaded a list.
            try
            {
                string currentLan = LocalizationResourceHelper.GetCurrentLanguage();

                IniFile running_ini = new IniFile(Settings.SYNERGY_APPDATA_INI_NAME);
                if (!running_ini.IsExistINI())
                {
                    return strMenu;
                }

                if (!running_ini.KeyExists(Settings.SYNERGY_INI_KEY_MTP_MENU, Settings.SYNERGY_INI_SECTION_LOCALIZATION))
                {
                    strMenu = LocalizationResourceHelper.GetLocalizationValue("HW_SHELL_MENU_MTP", Settings.DEFAULT_VALUE_MTP);
                    running_ini.Write(Settings.SYNERGY_INI_KEY_MTP_MENU, strMenu, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                }
                else
                {
                    // Uses the one-argument Read overload and has no first-call tag.
                    // CURRENT_LANGUAGE is compared here but never written, and no '?' check
                    // follows.
                    if (currentLan == running_ini.Read(Settings.SYNERGY_INI_KEY_CURRENT_LANGUAGE))
                    {
                        strMenu = running_ini.Read(Settings.SYNERGY_INI_KEY_MTP_MENU, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                    }
                    else
                    {
                        strMenu = LocalizationResourceHelper.GetLocalizationValue("HW_SHELL_MENU_MTP", Settings.DEFAULT_VALUE_MTP);
                        running_ini.Write(Settings.SYNERGY_INI_KEY_MTP_MENU, strMenu, Settings.SYNERGY_INI_SECTION_LOCALIZATION);
                    }
                }
            }
            catch (System.Exception)
            {
                try
                {
                    strMenu = LocalizationResourceHelper.GetLocalizationValue("HW_SHELL_MENU_MTP", Settings.DEFAULT_VALUE_MTP);
                }
                catch (System.Exception) { }
            }

            return strMenu;
        }

        /// <summary>
        /// Creates the parent folder and an empty file. Errors are swallowed, so callers check
        /// again for the file. Dispose releases the File.Create handle at once.
        /// </summary>
        public static void CreateFile(string filePath)
        {
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(System.IO.Path.GetDirectoryName(filePath));

            try
            {
                if (!dirInfo.Exists)
                {
                    dirInfo.Create();
                }

                if (!System.IO.File.Exists(filePath))
                {
                    System.IO.File.Create(filePath).Dispose();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Runs cmd.exe hidden with the given arguments and blocks until it exits. Failures to
        /// start are ignored.
        /// </summary>
        public static void RunCMD(string cmdString)
        {
            try { 
            //初始化对象 
            System.Diagnostics.Process objProcess = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo objStartInfo = new System.Diagnostics.ProcessStartInfo();

            //设置运行参数 
            objStartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

            //标准方式运行MS DOS 
            objStartInfo.FileName = "cmd.exe";

            //设置命令参数 
            objStartInfo.Arguments = cmdString;

            //启动 
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(objStartInfo))
            {
                process.WaitForExit();
            }
        }
catch (System.Exception) { }
        }

        // Get encoding of file.
        public static System.Text.Encoding GetEncoding(string filename)
        {
            // Read the BOM
            var bom = new byte[4];
            // A missing file throws here, and the Get*MenuValue callers catch it. A file shorter
            // than four bytes leaves the remaining bom bytes at zero.
            using (var file = new FileStream(filename, FileMode.Open, FileAccess.Read))
            {
                file.Read(bom, 0, 4);
            }

            // Analyze the BOM
            if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76) return System.Text.Encoding.UTF7;
            // The BOMs are tested in this order. FF FE is matched before the UTF-32 test, so a
            // file starting FF FE 00 00 is reported as Unicode. A file without a recognized BOM,
            // including UTF-8 text without a BOM, returns ASCII.
            if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) return System.Text.Encoding.UTF8;
            if (bom[0] == 0xff && bom[1] == 0xfe) return System.Text.Encoding.Unicode; //UTF-16LE
            if (bom[0] == 0xfe && bom[1] == 0xff) return System.Text.Encoding.BigEndianUnicode; //UTF-16BE
            if (bom[0] == 0 && bom[1] == 0 && bom[2] == 0xfe && bom[3] == 0xff) return new System.Text.UTF32Encoding(true, true); //UTF-32BE
            return System.Text.Encoding.ASCII;
        }

    }
}
