using WELVINIA.Framework.Domain.AudioSetting;
using System.Collections.Generic;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    /// <summary>
    /// Class PlayBackListViewModel
    /// </summary>
    public class PlayBackListViewModel : PlayAudioFileViewModel
    {
        private bool isPlaylist;

        public override bool IsPlayList
        {
            get
            {
                // Every read resets the field to true, so this property always reports a playlist,
                // whatever value the setter stored earlier.
                this.isPlaylist = true;

                return this.isPlaylist;
            }
            set
            {
                this.SetProperty(ref this.isPlaylist, value, "IsPlaylist");
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PlayBackListViewModel"/> class.
        /// </summary>
        /// <param name="_playList">The play list.</param>
        public PlayBackListViewModel(List<WELVINIAAudioFile> _playList)
            : base(_playList)
        {
        }
    }
}
