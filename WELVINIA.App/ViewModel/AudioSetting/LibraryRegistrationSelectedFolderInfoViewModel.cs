using System.Collections.ObjectModel;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Infrastructure.Behavior;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    /// <summary>
    /// The wav files of the PC folder selected in the folder tree of the library registration; they are dragged from here into the library.
    /// </summary>
    public class LibraryRegistrationSelectedFolderInfoViewModel : WELVINIAFileGridViewModel
    {
        private SortableObservableCollection<WELVINIAAudioFile> files;

        public LibraryRegistrationSelectedFolderInfoViewModel(WELVINIAFolder folder, ObservableCollection<CommandViewModel> commands, bool enabledrop)
            : base(folder, commands, enabledrop)
        {
            // Rows in this grid are the drag source for copying files into the library grid.
            IsAllowDrag = true;
        }

        /// <summary>
        /// Same lazy load and Name sort as the library grid: the files are sorted on every read and
        /// before every set.
        /// </summary>
        public override SortableObservableCollection<WELVINIAAudioFile> Files
        {
            get
            {
                if (this.files == null)
                {
                    this.files = base.Files;
                }
                this.files.Sort(p => p.Name);
                return this.files;
            }
            set
            {
                value.Sort(p => p.Name);
                this.SetProperty<SortableObservableCollection<WELVINIAAudioFile>>(ref this.files, value, "Files");
            }
        }
    }
}
