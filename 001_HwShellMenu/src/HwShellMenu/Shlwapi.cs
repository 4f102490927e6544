/*
 * P/Invoke declarations for two shlwapi.dll path tests, network path and directory, with strings
 * passed as UTF-16.
 */
using System.Runtime.InteropServices;

namespace HwShellMenu
{
    public class Shlwapi
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern bool PathIsNetworkPath(string pszPath);

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern bool PathIsDirectory(string pszPath);
    }
}
