/*
 * Root of a folder tree view: it wraps one folder in an expanded, selected TreeViewFolderViewModel
 * and re-raises FolderSelected from its children. Because TreeViewFolderViewModel derives from
 * this class, every node has the same SubFolders collection and forwarding. As a result, a
 * selection raised deep in the tree passes from node to parent until it reaches the root's
 * subscribers. Dispose walks the tree, unhooking handlers and disposing folder items.
 */
namespace WELVINIA.App.ViewModel.AudioSetting
{
    using WELVINIA.App.Model;
    using WELVINIA.Framework.Domain.AudioSetting;
    using System;
    using System.Collections.ObjectModel;

    public class TreeViewFileExplorerViewModel : ViewModelBase, IDisposable
    {
        private static TreeViewFileExplorerViewModel instance;
        /// <summary>
        /// Counts constructions of this class and its subclasses, since their constructors chain to
        /// the protected one.
        /// </summary>
        private static int objectCnt = 0;
        protected WELVINIAFolderItem folder;
        protected bool lazyLoad;
        public event EventHandler FolderSelected;

        protected ObservableCollection<TreeViewFolderViewModel> subFolder;
        /// <summary>
        /// Returns the first instance ever created; the folder argument is ignored on later calls.
        /// </summary>
        public static TreeViewFileExplorerViewModel GetInstance(WELVINIAFolder folder)
        {
            if (instance == null)
            {
                instance = new TreeViewFileExplorerViewModel(folder);
                return instance;
            }
            return instance;

        }

        protected TreeViewFileExplorerViewModel()
        {
            objectCnt++;
        }

        public TreeViewFileExplorerViewModel(WELVINIAFolder folder)
            : this()
        {
            TreeViewFolderViewModel children = new TreeViewFolderViewModel(folder)
            {
                IsExpanded = true,
                IsSelected = true
            };
            // The collection is assigned before the child is added, so the CollectionChanged
            // handler attached in the setter sees the add and subscribes to the child's
            // FolderSelected.
            this.SubFolders = new ObservableCollection<TreeViewFolderViewModel>();
            this.SubFolders.Add(children);


        }

        public WELVINIAFolderItem Folder
        {
            get { return folder; }
        }

        public ObservableCollection<TreeViewFolderViewModel> SubFolders
        {
            get
            {
                return subFolder;

            }
            set
            {
                SetProperty(ref subFolder, value, "Folders");
                // Only items added after assignment get subscribed; items already in an assigned
                // collection do not.
                subFolder.CollectionChanged += subFolder_CollectionChanged;
            }
        }

        void subFolder_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (TreeViewFolderViewModel folder in e.NewItems)
                {
                    folder.FolderSelected += item_FolderSelected;
                }
            }
            if (e.OldItems != null)
            {
                foreach (TreeViewFolderViewModel folder in e.OldItems)
                {
                    folder.FolderSelected -= item_FolderSelected;
                }
            }
        }

        /// <summary>
        /// Passes the original sender on, so the root's subscribers receive the folder item of the
        /// node that was selected.
        /// </summary>
        void item_FolderSelected(object sender, EventArgs e)
        {
            if (this.FolderSelected != null)
            {
                this.FolderSelected(sender, e);
            }
        }

        /// <summary>
        /// Called by nodes when they become selected; the sender is this node's folder item.
        /// </summary>
        protected void OnTreeNodeSelected()
        {
            if (this.FolderSelected != null)
            {
                this.FolderSelected(folder, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Recurses only into children that have subfolders of their own; each child is unhooked
        /// first and then has its folder item disposed.
        /// </summary>
        public void Dispose()
        {
            foreach (TreeViewFileExplorerViewModel item in this.SubFolders)
            {
                item.FolderSelected -= this.item_FolderSelected;
                if (item.Folder != null)
                {
                    item.Folder.Dispose();
                }
                if (item.SubFolders != null && item.SubFolders.Count > 0)
                {
                    item.Dispose();
                }
            }
        }
    }
}
