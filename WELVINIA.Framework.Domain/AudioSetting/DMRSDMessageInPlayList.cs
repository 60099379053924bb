/*
 * Wraps one SD message as a playlist slot with a silent time and a 1-based position, raising
 * change notifications through SetProperty. Assigning a message whose IDInNo is 0 resets the
 * silent time to -1.
 */
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using System;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    [Serializable]
    public class DMRSDMessageInPlayList : BindableBase
    {
        private DMRSDMessage sdMessage;
        /// <summary>
        /// -1 means no pause; the playlist's Duration adds silent time only when it is above 0.
        /// </summary>
        private int silentTime = -1;
        private int orderInPlaylist;

        public DMRSDMessageInPlayList()
        {
        }

        public DMRSDMessage SDMessage
        {
            set
            {
                SetProperty(ref sdMessage, value);
                if (sdMessage.IDInNo == 0)
                {
                    SilentTime = -1;
                }
            }
            get { return sdMessage; }
        }

        public int SilentTime
        {
            get { return silentTime; }
            set { SetProperty(ref silentTime, value); }
        }

        public int OrderInPlaylist
        {
            set { SetProperty(ref orderInPlaylist, value); }
            get { return orderInPlaylist; }
        }
    }
}
