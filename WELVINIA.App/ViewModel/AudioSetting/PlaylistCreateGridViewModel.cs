/*
 * Grid of the playlists of an audio setting, shown as audio files. The first read of Files copies
 * every playlist of the setting into a new sortable collection and keeps it. Later reads return
 * that same collection until Files is set again.
 */
using System.Collections.ObjectModel;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure.Behavior;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    /// <summary>
    /// The grid of the playlists of the audio setting.
    /// </summary>
    public class PlaylistCreateGridViewModel : WELVINIAFileGridViewModel
    {
        private WELVINIAAudioSetting audioSetting;
        private SortableObservableCollection<WELVINIAAudioFile> files;

        public PlaylistCreateGridViewModel(WELVINIAAudioSetting setting, ObservableCollection<CommandViewModel> commands)
            : base(setting, commands, false)
        {
            // Kept here as well as passed to the base class, because the Files getter reads its
            // PlayLists.
            this.audioSetting = setting;
        }

        public override SortableObservableCollection<WELVINIAAudioFile> Files
        {
            get
            {
                if (files == null)
                {
                    files = new SortableObservableCollection<WELVINIAAudioFile>();
                    // Each playlist is added to a collection of WELVINIAAudioFile, so
                    // WELVINIAPlayList must be assignable to that type.
                    foreach (WELVINIAPlayList item in audioSetting.PlayLists)
                    {
                        files.Add(item);
                    }
                }
                return files;
            }
            set
            {
                SetProperty(ref files, value, "Files");
            }
        }
    }
}
