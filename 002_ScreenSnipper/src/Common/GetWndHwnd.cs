/*
 * Collects the handles of every top-level window whose title exactly equals a given string. The
 * constructor runs the search at once. EnumWindow can be called again and replaces the list, and
 * GetHwnd returns the list from the last search, which is empty when nothing matched.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace ScreenSnipper.Common
{
    public class GetWndHwnd
    {
        private delegate bool WNDENUMPROC(IntPtr hWnd, int lParam);
        private List<IntPtr> hwndList;
        public struct WindowInfo
        {
            public IntPtr hWnd;
            public string szWindowName;
            public string szClassName;
        }

        [DllImport("user32.dll", EntryPoint = "EnumWindows")]
        private extern static bool EnumWindows(WNDENUMPROC lpEnumFunc, int lParam);

        [DllImport("user32.dll", EntryPoint = "GetWindowTextW")]
        private extern static int GetWindowTextW(IntPtr hWnd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", EntryPoint = "GetClassNameW")]
        private extern static int GetClassNameW(IntPtr hWnd, [MarshalAs(UnmanagedType.LPWStr)] StringBuilder lpString, int nMaxCount);

        public GetWndHwnd(string wndName)
        {
            EnumWindow(wndName);
        }

        public void EnumWindow(string wndName)
        {
            hwndList = new List<IntPtr>();
            EnumWindows(new WNDENUMPROC((hWnd, lParam) =>
            {
                WindowInfo wi = new WindowInfo();
                // Titles are read into a 256-character buffer, so a longer title is cut short and
                // cannot match a search string longer than the buffer holds.
                StringBuilder lpWindowName = new StringBuilder(256);
                wi.hWnd = hWnd;
                GetWindowTextW(hWnd, lpWindowName, lpWindowName.Capacity);
                wi.szWindowName = lpWindowName.ToString();
                // The comparison is ordinal and case-sensitive, and every window with a matching
                // title is added, duplicates included.
                if (wi.szWindowName == wndName)
                {
                    hwndList.Add(hWnd);
                    return true;
                }

                // Returning true for every window keeps EnumWindows going through all of them.
                return true;
            }), 0);
        }

        public List<IntPtr> GetHwnd()
        {
            return hwndList;
        }
    }
}
