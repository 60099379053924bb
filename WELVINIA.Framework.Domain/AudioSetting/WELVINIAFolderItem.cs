using System;
using WELVINIA.Framework.Domain.TreeView;
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    /// <summary>
    /// An item of the audio library: a folder or an audio file.
    /// </summary>
    [Serializable]
    public abstract class WELVINIAFolderItem : BindableBase, IDisposable
    {
        private string name;
        private string path;
        private bool hasChildrenListChange;

        /// <summary>
        /// Not serialized, so a deserialized item has no shell item and BuildFolder falls back to
        /// reading its path from disk.
        /// </summary>
        [NonSerialized]
        private ShellItem shellItem;

        public virtual string Name
        {
            get { return name; }
            set { SetProperty(ref name, value, "Name"); }
        }

        public virtual string Path
        {
            get { return path; }
            set { SetProperty(ref path, value, "Path"); }
        }

        public virtual bool HasChildrenListChange
        {
            get { return hasChildrenListChange; }
            set { SetProperty(ref hasChildrenListChange, value, "HasChildrenListChange"); }
        }

        /// <summary>
        /// Shell folder behind the item (folders of the PC folder tree)
        /// </summary>
        public ShellItem ShellItem
        {
            get { return shellItem; }
            set { shellItem = value; }
        }

        /// <summary>
        /// Only drops the shell item reference. Children and other state are kept.
        /// </summary>
        public virtual void Dispose()
        {
            shellItem = null;
        }
    }
}
