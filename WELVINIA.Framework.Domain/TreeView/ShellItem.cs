/*
 * Models a node of a folder tree of one of three kinds: the desktop root, a computer node whose
 * children are the ready drives, or a directory. GetSubFolders creates child nodes on demand, and
 * HasSubFolder tells whether a node can be expanded. Both read the disk through
 * GetVisibleDirectories, which leaves out hidden and system folders. PIDL lazily gets a shell item
 * ID list: for the computer node from the drives folder, for every other node from its path.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace WELVINIA.Framework.Domain.TreeView
{
    /// <summary>
    /// A folder of the PC folder tree: the desktop (root), the computer
    /// (its children are the drives) or a directory.
    /// </summary>
    public class ShellItem
    {
        private enum Kind
        {
            Desktop,
            Computer,
            Directory
        }

        /// <summary>
        /// Set once in a constructor; decides how children and the PIDL are found.
        /// </summary>
        private readonly Kind kind;
        /// <summary>
        /// Zero means not yet obtained, so the getter tries again on each read while it stays zero.
        /// </summary>
        private IntPtr pidl = IntPtr.Zero;

        /// <summary>
        /// The desktop, root of the tree.
        /// </summary>
        public ShellItem()
        {
            kind = Kind.Desktop;
            // If the desktop path comes back empty, the name falls back to the literal and the
            // desktop then lists only the computer node.
            Path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            DisplayName = string.IsNullOrEmpty(Path) ? "Desktop" : new DirectoryInfo(Path).Name;
        }

        private ShellItem(Kind kind, string displayName, string path)
        {
            this.kind = kind;
            DisplayName = displayName;
            Path = path;
        }

        public string DisplayName { get; private set; }

        /// <summary>
        /// File system path; empty for the computer.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// Shell item ID list of the folder (for its icon).
        /// </summary>
        public IntPtr PIDL
        {
            get
            {
                if (pidl == IntPtr.Zero)
                {
                    // The computer node has an empty path, so it is found by its shell folder ID.
                    // Any other node with an empty path keeps a zero pointer.
                    if (kind == Kind.Computer)
                    {
                        SHGetSpecialFolderLocation(IntPtr.Zero, CSIDL_DRIVES, out pidl);
                    }
                    else if (!string.IsNullOrEmpty(Path))
                    {
                        pidl = ILCreateFromPath(Path);
                    }
                }
                return pidl;
            }
        }

        public bool HasSubFolder
        {
            get
            {
                // The desktop and computer report children without checking the disk.
                if (kind != Kind.Directory)
                {
                    return true;
                }
                // Denied access or an IO error makes a directory report no sub-folders instead of
                // throwing.
                try
                {
                    return GetVisibleDirectories(Path).Any();
                }
                catch (UnauthorizedAccessException)
                {
                    return false;
                }
                catch (IOException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The sub-folders as ShellItem objects.
        /// </summary>
        public ArrayList GetSubFolders()
        {
            ArrayList subFolders = new ArrayList();
            if (kind == Kind.Computer)
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    // Drives that are not ready are skipped. The drive name becomes the display
                    // name and its root the path.
                    if (drive.IsReady)
                    {
                        subFolders.Add(new ShellItem(Kind.Directory, drive.Name, drive.RootDirectory.FullName));
                    }
                }
                return subFolders;
            }

            if (kind == Kind.Desktop)
            {
                // The desktop lists the computer node first, then its own visible directories.
                subFolders.Add(new ShellItem(Kind.Computer, Resources.Properties.Resources.MyComputer, string.Empty));
            }

            // An access or IO error ends the listing, and what was collected so far is returned.
            try
            {
                foreach (DirectoryInfo directory in GetVisibleDirectories(Path))
                {
                    subFolders.Add(new ShellItem(Kind.Directory, directory.Name, directory.FullName));
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
            return subFolders;
        }

        private static System.Collections.Generic.IEnumerable<DirectoryInfo> GetVisibleDirectories(string path)
        {
            // An empty or missing path yields no directories instead of an exception.
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return Enumerable.Empty<DirectoryInfo>();
            }
            // A directory with either the Hidden or the System attribute is dropped.
            return new DirectoryInfo(path).GetDirectories()
                .Where(d => (d.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0);
        }

        /// <summary>
        /// Shell folder ID of the drives folder, passed to SHGetSpecialFolderLocation.
        /// </summary>
        private const int CSIDL_DRIVES = 0x0011;

        [DllImport("shell32.dll")]
        private static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int nFolder, out IntPtr ppidl);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr ILCreateFromPath(string pszPath);
    }
}
