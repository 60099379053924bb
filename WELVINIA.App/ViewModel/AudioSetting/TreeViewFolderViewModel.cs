/*
 * View model for one folder node that fills its children from the file system or the shell. A node
 * built through the public constructor loads its children at once, while each child created in
 * LoadChildren is lazy and holds the shared DummyItem so the tree can show an expander. Setting
 * IsExpanded reloads the children whenever HasDummyChild reports a placeholder or a mismatch with
 * the shell's subfolders. Reloading reconciles by Name, keeping existing nodes and removing or
 * adding only those that differ.
 */
namespace WELVINIA.App.ViewModel.AudioSetting
{
    using WELVINIA.App.Model;
    using WELVINIA.Framework.Domain.AudioSetting;
    using WELVINIA.Framework.Domain.TreeView;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Media.Imaging;

    public class TreeViewFolderViewModel : TreeViewFileExplorerViewModel
    {
        /// <summary>
        /// Single placeholder shared by all lazy nodes; its folder is null.
        /// </summary>
        protected readonly static TreeViewFolderViewModel DummyItem = new TreeViewFolderViewModel();
        private readonly TreeViewFolderViewModel parent;
        BitmapSource icon;
        private bool isExpanded;
        private bool isSelected;

        #region Constructors

        protected TreeViewFolderViewModel()
        {
        }

        public TreeViewFolderViewModel(WELVINIAFolderItem folder)
            : this(folder, null, false)
        { }

        private TreeViewFolderViewModel(WELVINIAFolderItem folder, TreeViewFolderViewModel parent, bool lazyLoad)
        {
            this.folder = folder;
            this.parent = parent;
            this.lazyLoad = lazyLoad;

            if (this.lazyLoad)
            {
                if (SubFolders == null)
                    SubFolders = new ObservableCollection<TreeViewFolderViewModel>();
                SubFolders.Add(DummyItem);
            }
            else
                LoadChildren();
        }

        #endregion

        #region Control Information

        public string Name
        {
            get { return folder.Name; }
        }

        public BitmapSource Icon
        {
            get
            {
                // The icon is fetched once and then cached.
                return this.icon ?? (this.icon = FolderService.GetIcon(folder));
            }
        }

        #endregion

        private void LoadChildren()
        {
            #region Load all child to folder viewModel
            if (SubFolders == null)
            {
                SubFolders = new ObservableCollection<TreeViewFolderViewModel>();
            }
            // The dummy must be removed first, because its null folder would make the Name
            // comparisons below fail.
            if (this.HasDummyChild)
                SubFolders.Remove(DummyItem);

            // Items that are not a WELVINIAFolder get no children.
            if (folder is WELVINIAFolder)
            {
                // load all subFolder in folder to subfolder viewmodel
                if (string.IsNullOrEmpty(folder.Path))
                {
                    
                    // Folders without a path are enumerated through their shell item's subfolders.
                    var arrSub = folder.ShellItem.GetSubFolders();
                    var lstRemove = SubFolders.Where(p => !arrSub.ToArray().ToList().Any(m => (m as ShellItem).DisplayName == p.Name)).ToList();
                    lstRemove.ForEach(g => SubFolders.Remove(g));
                    foreach (ShellItem item in arrSub)
                    {
                        var treeItem = new TreeViewFolderViewModel(new WELVINIAFolder { Name = item.DisplayName, Path = item.Path, ShellItem = item }, this, true);
                        if (!SubFolders.Any(p => p.Name == treeItem.Name))
                        {
                            SubFolders.Add(treeItem);
                        }
                    }
                }
                else
                { 
                // subs is a deferred query, so each use below reads RefreshChildren again and
                // builds new view models; only nodes produced during the foreach pass are added.
                var subs = from child in (folder as WELVINIAFolder).RefreshChildren

                            where child is WELVINIAFolder
                               select new TreeViewFolderViewModel(child, this, true);
                var lstSubRemove = SubFolders.Where(p => !subs.Any(m => m.Name == p.Name)).ToList();
                lstSubRemove.ForEach(g => SubFolders.Remove(g));
                foreach (var subFolder in subs)
                {
                    if (!SubFolders.Any(p => p.Name == subFolder.Name))
                        SubFolders.Add(subFolder);
                }
                }
            }

            #endregion
        }


        public bool HasDummyChild
        {
            get
            {
                // Besides the lone placeholder, any difference between the shell's subfolder names
                // and the loaded children also counts as true. For example, children A and B
                // against shell folders A, B and C give true, so the next expand reloads. Folder
                // must have a ShellItem here.
                if (SubFolders != null && this.SubFolders.Count == 1 && this.SubFolders[0] == DummyItem)
                {
                    return true;
                }
                if (Folder != null)
                {
                    ArrayList arrSub = Folder.ShellItem.GetSubFolders();
                    if (arrSub.Count != SubFolders.Count)
                        return true;
                    foreach (var item in arrSub)
                    {
                        if (!SubFolders.Any(p => p.Name == (item as ShellItem).DisplayName))
                            return true;
                    }
                }
                return false;
            }
        }

        public bool IsExpanded
        {
            get { return this.isExpanded; }
            set
            {
                SetProperty(ref isExpanded, value, () => IsExpanded);
                // Runs on every assignment, including collapsing.
                if (HasDummyChild)
                    LoadChildren();
            }
        }

        public bool IsSelected
        {
            get { return this.isSelected; }
            set
            {
                SetProperty(ref isSelected, value, () => IsSelected);
                // Only selecting raises the event; deselecting does nothing.
                if (isSelected)
                    this.OnTreeNodeSelected();
            }
        }
    }
}
