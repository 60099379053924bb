/*
 * Presents a library folder's audio files in a grid and keeps them sorted by name. The
 * constructors feed a folder, a file collection or a setting's library folder to the base class.
 * The constructor taking a parent workspace also keeps that parent and its confirmation request.
 * Dropped data is passed to DropData subscribers, and a failing handler produces an error dialog.
 */
using WELVINIA.App.Model.AudioSetting;
using WELVINIA.Framework.Network;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Infrastructure.Behavior;
using WELVINIA.Infrastructure.Behavior.BehaviorWol;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM.Interactivity;
using System;
using System.Collections.ObjectModel;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    public class LibraryFolderViewModel : WELVINIAFileGridViewModel, IDropTarget
    {
        #region Public Event
        /// <summary>
        /// Raised with the dropped payload when a drop is accepted; with no handler attached, drops
        /// do nothing.
        /// </summary>
        public event Action<object> DropData;
        #endregion



        #region Public Constructor
        public LibraryFolderViewModel(WELVINIAFolder folder, ObservableCollection<CommandViewModel> commands, bool enabledrop)
            : base(folder, commands, enabledrop)
        {
        }

        public LibraryFolderViewModel(SortableObservableCollection<WELVINIAAudioFile> files, ObservableCollection<CommandViewModel> commands, bool enabledrop)
            : base(files, commands, enabledrop)
        {

        }

        public LibraryFolderViewModel(WELVINIAAudioSettingModel setting, ObservableCollection<CommandViewModel> Commands, bool enabledrop)
            : base(setting.LibraryFolder, Commands, enabledrop)
        {
            this.Commands = Commands;
            this.EnableDrop = enabledrop;
        }

        InteractionRequest<IConfirmation> Confirmation { get; set; }
        /// <summary>
        /// Uses the library folder from the parent's setting and shares the parent's confirmation
        /// request.
        /// </summary>
        public LibraryFolderViewModel(LibraryRegistrationWorkspaceViewModel father, ObservableCollection<CommandViewModel> commands, bool enabledrop)
            : base(father.Setting.LibraryFolder, commands, enabledrop)
        {
            this.Confirmation = father.Confirmation;
            this.father = father;
        }

        #endregion

        #region Public Properties
        public override SortableObservableCollection<WELVINIAAudioFile> Files
        {
            get
            {
                // On first read the base collection is cached, so later reads return that same
                // instance.
                if (this.files == null)
                {
                    this.files = base.Files;
                }
                // Sorting runs on every read, so files added since the last read reappear in name
                // order.
                this.files.Sort(p => p.Name);
                return this.files;
            }
            set
            {
                // Sorting before SetProperty means listeners notified of "Files" already see name
                // order.
                value.Sort(p => p.Name);
                this.SetProperty<SortableObservableCollection<WELVINIAAudioFile>>(ref this.files, value, "Files");
            }
        }


        #endregion

        #region Private Members
        private SortableObservableCollection<WELVINIAAudioFile> files;
        private LibraryRegistrationWorkspaceViewModel father;
        #endregion

        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            try
            {
                // A drop is forwarded only when dropping is enabled, data is present and someone
                // subscribed.
                if (this.EnableDrop && dropInfo.Data != null && this.DropData != null)
                {
                    this.DropData(dropInfo.Data);
                }
            }
            catch (Exception)
            {
                // Any exception from a DropData handler is caught and reported as a generic
                // failure instead of reaching the caller.
                CustomMessageBox.ShowDialogError(WELVINIA.Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }
    }
}
