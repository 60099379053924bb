/*
 * Calls the Windows shell's SHGetFileInfo to get the small icon of a file-system path or of a
 * shell item given by a PIDL. It turns the native icon handle into a frozen WPF BitmapSource. Both
 * public methods fill an SHFILEINFO and pass its handle to ToBitmapSource, which then owns the
 * handle and destroys it after converting. Callers get a managed image and have no native handle
 * to release. A null result means the shell returned no icon.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace WELVINIA.App.Utilities
{
    /// <summary>
    /// Reads the small shell icon of a file or folder (by path) or of a shell item (by PIDL).
    /// </summary>
    public static class GetIconFn
    {
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_PIDL = 0x8;

        /// <summary>
        /// Field order, sequential layout and the 260 and 80 character buffers must match the
        /// native Unicode SHFILEINFO, because the whole struct is marshalled by reference.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(IntPtr pidl, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public static BitmapSource GetIconDll(string path)
        {
            SHFILEINFO info = new SHFILEINFO();
            // The return value is not checked; if the call fails, hIcon keeps its zero default,
            // and ToBitmapSource returns null for it.
            SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_SMALLICON);
            return ToBitmapSource(info.hIcon);
        }

        public static BitmapSource GetGenerateIcon(IntPtr pidl)
        {
            SHFILEINFO info = new SHFILEINFO();
            // SHGFI_PIDL makes the shell read the first argument as an item ID list instead of a
            // path string, which is why the IntPtr overload is used.
            SHGetFileInfo(pidl, 0, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_SMALLICON | SHGFI_PIDL);
            return ToBitmapSource(info.hIcon);
        }

        private static BitmapSource ToBitmapSource(IntPtr hIcon)
        {
            if (hIcon == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                BitmapSource icon = Imaging.CreateBitmapSourceFromHIcon(hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                // Freezing makes the bitmap read-only and usable from any thread.
                icon.Freeze();
                return icon;
            }
            finally
            {
                // Runs on every path, including when the conversion throws, so the native icon
                // handle from the shell is always released.
                DestroyIcon(hIcon);
            }
        }
    }
}
