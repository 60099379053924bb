/*
 * Builds a one-level folder tree from a root ShellItem and chooses an icon for a tree item.
 * BuildRootFolder wraps the root and each of its direct subfolders in WELVINIAFolder objects, and
 * GetIcon picks a path-based or PIDL-based icon lookup.
 */
using System.Collections.Generic;
using WELVINIA.Framework.Domain.AudioSetting;
using System.Windows.Media.Imaging;
using WELVINIA.Framework.Domain.TreeView;
using WELVINIA.App.Utilities;

namespace WELVINIA.App.Model
{
    public class FolderService
    {
        public static WELVINIAFolder BuildRootFolder()
        {
            List<WELVINIAFolderItem> subFolders = new List<WELVINIAFolderItem>();
            ShellItem root = new ShellItem();
            var result = new WELVINIAFolder() { Name = root.DisplayName, Path = root.Path, ShellItem = root };
            var subShellFolders = root.GetSubFolders();
            foreach (ShellItem item in subShellFolders)
            {
                // Subfolders are created without Children of their own, so the tree holds only the
                // root and the level directly below it.
                subFolders.Add(new WELVINIAFolder() { Name = item.DisplayName, Path = item.Path, ShellItem = item });
            }
            result.Children = subFolders;
            return result;
        }

        public static BitmapSource GetIcon(WELVINIAFolderItem item)
        {
            // A null or empty Path sends the lookup through the ShellItem's PIDL instead, so such
            // items must have a ShellItem set.
            if(!string.IsNullOrEmpty(item.Path))
            {
                return GetIconFn.GetIconDll(item.Path);
            }
            else
            {
                return GetIconFn.GetGenerateIcon(item.ShellItem.PIDL);
            }
        }
    }
}
