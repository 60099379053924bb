/*
 * Keeps a list of audio files and a current index, and plays one file at a time through a
 * WAVPlayer that it creates for each file and releases before moving on. PlayFile is the only
 * place a player is started: it resets the index state, builds the player, and on failure reports
 * the file and moves on in the direction of travel. When a player completes, the next file starts;
 * after the last file the index returns to the first file and PlayComplete is raised. PlayStatus
 * decides what Play, Pause and Stop do.
 */
using System;
using System.Collections.Generic;

namespace WELVINIA.Framework.AudioLibrary
{
    /// <summary>
    /// Plays a list of audio files one after the other through WAVPlayer.
    /// </summary>
    public class WELVINIAMediaPlayer : IMediaPlayer
    {
        #region Events
        public event PlayComleteEventHandler PlayComplete;
        public event Action<int, StatusType> AudioFileError;
        public event Action<int> StartIndex;
        public event StartPlayFileByIndexEventHandler NextFile;
        #endregion

        #region Fields
        private List<AudioFile> listAudioFile = new List<AudioFile>();
        private int currentIndex;
        private WAVPlayer player;
        private PlayStatus playStatus = PlayStatus.Stop;
        /// <summary>
        /// Position saved by Pause for resuming; every index change and Stop reset it to zero.
        /// </summary>
        private TimeSpan currentTime;
        private TimeSpan lenghtFileTime;
        #endregion

        #region Members
        public List<AudioFile> ListAudioFile
        {
            get { return listAudioFile; }
            set
            {
                // A null list is replaced by an empty one, and the index state returns to the
                // first file.
                listAudioFile = value ?? new List<AudioFile>();
                SetCurrentIndex(0);
            }
        }

        public AudioFile CurrentAudio { get; set; }

        /// <summary>
        /// Time played of the current file
        /// </summary>
        public TimeSpan CurrentTime
        {
            get
            {
                // While playing, the position comes from the live player; when paused or stopped,
                // the saved value is returned.
                if (player != null && playStatus == PlayStatus.Playing)
                {
                    return player.CurrentTimeSpan;
                }
                return currentTime;
            }
            set { currentTime = value; }
        }

        /// <summary>
        /// Length of the current file with its silent time
        /// </summary>
        public TimeSpan LenghtFileTime
        {
            get
            {
                // A player reporting no length falls back to the duration plus silent time worked
                // out in SetCurrentIndex.
                if (player != null && player.LenghtFileTimeSpan.TotalMilliseconds > 0)
                {
                    return player.LenghtFileTimeSpan;
                }
                return lenghtFileTime;
            }
            set { lenghtFileTime = value; }
        }

        public PlayStatus PlayStatus
        {
            get { return playStatus; }
            set { playStatus = value; }
        }

        public Position PositionFile { get; set; }

        public TimeSpan PlayStartTime { get; set; }

        public TimeSpan PlayEndTime { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Plays the current file from PlayStartTime, or resumes it after Pause.
        /// </summary>
        public void Play()
        {
            if (listAudioFile.Count == 0 || playStatus == PlayStatus.Playing)
            {
                return;
            }
            // After Pause, the paused player is released and a new one starts at the saved time.
            // That time is passed by value before SetCurrentIndex clears it. Any other status,
            // Finished included, starts at PlayStartTime.
            PlayFile(currentIndex, playStatus == PlayStatus.Pause ? currentTime : PlayStartTime, PlayEndTime, StatusType.None);
        }

        public void Pause()
        {
            if (playStatus == PlayStatus.Playing && player != null)
            {
                // The position is read before pausing so that Play can resume from it.
                currentTime = player.CurrentTimeSpan;
                player.Pause();
                playStatus = PlayStatus.Pause;
            }
        }

        public void Stop()
        {
            if (playStatus != PlayStatus.Stop)
            {
                // Stopping from Pause or Finished also releases the player and clears the saved
                // time.
                ReleasePlayer();
                currentTime = TimeSpan.Zero;
                playStatus = PlayStatus.Stop;
            }
        }

        public void Next()
        {
            if (currentIndex < listAudioFile.Count - 1)
            {
                PlayFile(currentIndex + 1, TimeSpan.Zero, TimeSpan.Zero, StatusType.Next);
            }
        }

        public void Goto(int index)
        {
            if (index >= 0 && index < listAudioFile.Count)
            {
                // Goto uses direction None, so a file that fails makes playback skip forward.
                PlayFile(index, TimeSpan.Zero, TimeSpan.Zero, StatusType.None);
            }
        }

        public void Previous()
        {
            if (currentIndex > 0)
            {
                PlayFile(currentIndex - 1, TimeSpan.Zero, TimeSpan.Zero, StatusType.Previous);
            }
        }

        public void Dispose()
        {
            ReleasePlayer();
            playStatus = PlayStatus.Stop;
        }
        #endregion

        #region Private methods
        private void SetCurrentIndex(int index)
        {
            currentIndex = index;
            CurrentAudio = (index >= 0 && index < listAudioFile.Count) ? listAudioFile[index] : null;
            currentTime = TimeSpan.Zero;
            // A file of 12 s with SlientTime 1.5 gives 13.5 s.
            lenghtFileTime = CurrentAudio != null ? CurrentAudio.Duration.Add(TimeSpan.FromSeconds(CurrentAudio.SlientTime)) : TimeSpan.Zero;

            // Index 0 is First even in a one-file or empty list, where it is also the last.
            if (currentIndex <= 0)
            {
                PositionFile = Position.First;
            }
            else if (currentIndex >= listAudioFile.Count - 1)
            {
                PositionFile = Position.Last;
            }
            else
            {
                PositionFile = Position.None;
            }
        }

        /// <summary>
        /// Plays the file at index; a file that cannot be played is reported
        /// by AudioFileError and skipped in the direction of travel.
        /// </summary>
        private void PlayFile(int index, TimeSpan start, TimeSpan end, StatusType direction)
        {
            // The old player is released before the index changes, so its completion no longer
            // reaches player_PlayComplete.
            ReleasePlayer();
            SetCurrentIndex(index);
            try
            {
                player = new WAVPlayer(CurrentAudio.Path, CurrentAudio.SlientTime);
                player.PlayStartTime = start;
                player.PlayEndTime = end;
                player.PlayComplete += player_PlayComplete;
                player.Play();
                // Status becomes Playing only once the player's Play returns without throwing.
                playStatus = PlayStatus.Playing;
                if (StartIndex != null)
                {
                    StartIndex(index);
                }
            }
            catch (Exception)
            {
                ReleasePlayer();
                playStatus = PlayStatus.Stop;
                if (AudioFileError != null)
                {
                    AudioFileError(index, direction);
                }
                // Only Previous skips backward; Next, Goto and Play skip forward, with one
                // recursive call for each failing file. In a five-file list where Play fails at
                // index 1 and 2 but index 3 plays, AudioFileError fires for 1 and 2, then
                // StartIndex fires for 3. If every remaining file fails, the status stays Stop.
                if (direction == StatusType.Previous && index > 0)
                {
                    PlayFile(index - 1, TimeSpan.Zero, TimeSpan.Zero, direction);
                }
                else if (direction != StatusType.Previous && index < listAudioFile.Count - 1)
                {
                    PlayFile(index + 1, TimeSpan.Zero, TimeSpan.Zero, direction);
                }
            }
        }

        /// <summary>
        /// The current file has been played to its end: play the next one,
        /// or finish the list.
        /// </summary>
        private void player_PlayComplete()
        {
            if (currentIndex < listAudioFile.Count - 1)
            {
                if (NextFile != null)
                {
                    // NextFile announces the upcoming index before it starts; StartIndex follows
                    // once it actually plays.
                    NextFile(currentIndex + 1);
                }
                PlayFile(currentIndex + 1, TimeSpan.Zero, TimeSpan.Zero, StatusType.Next);
            }
            else
            {
                ReleasePlayer();
                SetCurrentIndex(0);
                // Finished is not Playing or Pause, so a later Play starts the first file again
                // from PlayStartTime.
                playStatus = PlayStatus.Finished;
                if (PlayComplete != null)
                {
                    PlayComplete();
                }
            }
        }

        private void ReleasePlayer()
        {
            if (player != null)
            {
                WAVPlayer old = player;
                // The field is cleared and the handler removed before Stop and Dispose, so nothing
                // the old player raises while stopping is handled as a completion.
                player = null;
                old.PlayComplete -= player_PlayComplete;
                old.Stop();
                old.Dispose();
            }
        }
        #endregion
    }
}
