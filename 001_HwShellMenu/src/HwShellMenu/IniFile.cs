/*
 * Wraps the Win32 private-profile functions to read, write and delete keys and sections in an INI
 * file. The file is kept in a HwSynergy folder under the user's roaming application data.
 */
namespace HwShellMenu
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.IO;

    public class IniFile
    {
        // Win32 API 定义
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern long WritePrivateProfileStringW(string Section, string Key,
            string Value, string FilePath);
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileStringW(string Section, string Key,
            string Default, StringBuilder RetVal,
            int Size, string FilePath);
        // 保存文件名
        public string IniPath { get; set; }

        /// <summary>
        /// The path is fixed at construction from fileName. Path.Combine throws
        /// ArgumentNullException when fileName is null, so callers must pass a name.
        /// </summary>
        public IniFile(string fileName = null)
        {
            // 初始化文件
            IniPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "HwSynergy", fileName);
        }

        /// <summary>
        /// Returns an empty string when the key or the file is missing, and values longer than the
        /// 255-character buffer come back truncated.
        /// </summary>
        public string Read(string Key, string Section = null)
        {
            var RetVal = new StringBuilder(255);
            GetPrivateProfileStringW(Section, Key, "", RetVal, 255, IniPath);
            return RetVal.ToString();
        }

        public void Write(string Key, string Value, string Section = null)
        {
            WritePrivateProfileStringW(Section, Key, Value, IniPath);
        }

        /// <summary>
        /// Passing a null value makes WritePrivateProfileString remove the key.
        /// </summary>
        public void DeleteKey(string Key, string Section = null)
        {
            Write(Key, null, Section);
        }

        /// <summary>
        /// Passing a null key as well removes the whole section.
        /// </summary>
        public void DeleteSection(string Section = null)
        {
            Write(null, null, Section);
        }

        /// <summary>
        /// A key whose value is empty counts as absent, since only the length of Read's result is
        /// checked.
        /// </summary>
        public Boolean KeyExists(string Key, string Section = null)
        {
            if (File.Exists(IniPath) == false)
                return false;
            return Read(Key, Section).Length > 0;
        }

        public Boolean IsExistINI()
        {
            return File.Exists(IniPath);
        }
    }
}
