/*
 * Drives a player screen: Init turns the incoming items (single messages, plain files or one play
 * list) into a list of audio files, hands that list to a lazily created WELVINIAMediaPlayer and
 * starts playback through Play. The player's events (start index, next file, file error,
 * completion) feed back into the PlayListTree selection and the Next, Previous and Stop enable
 * flags. Meanwhile a 1 ms DispatcherTimer copies the player's current and total time into bindable
 * properties. Commands route the view's Play, Stop, Next and Previous buttons to private methods,
 * and each of those methods expects Init to have created the player first.
 */
using WELVINIA.Framework.AudioLibrary;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using System.Windows.Threading;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    /// <summary>
    /// Plays audio files and play lists
    /// </summary>
    public class PlayAudioFileViewModel : ViewModelBase
    {
        /// <summary>
        /// List Audio file
        /// </summary>
        private List<AudioFile> listAudioFile = new List<AudioFile>();

        /// <summary>
        /// Raised when Init hits a FileNotFoundException so that the owning view can close itself.
        /// </summary>
        public event Action CloseScreen;

        #region Define

        /// <summary>
        /// Polls the player while playback runs; only the list constructor creates it, so the
        /// parameterless constructor leaves it null.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Created by the first Init and kept afterwards; it is given listAudioFile as its list of
        /// files.
        /// </summary>
        private IMediaPlayer mediaPlayer;
        /// <summary>
        /// Holds the last audio file built in Init; Play checks its Path and Stop reads its
        /// Duration.
        /// </summary>
        private AudioFile audioFile;
        /// <summary>
        /// Tree position of the file most recently reported by the player's NextFile event, set
        /// only when that position lies inside PlayListTree.
        /// </summary>
        public int index;
        #endregion

        #region For View
        #region Property

        #region IsPlayList
        private bool isPlaylist;
        /// <summary>
        /// The getter always returns false here, whatever was set, so Play checks that the single
        /// file exists before playing; PlayBackListViewModel overrides it to return true.
        /// </summary>
        public virtual bool IsPlayList
        {
            get
            {
                this.isPlaylist = false;

                return this.isPlaylist;
            }
            set
            {
                this.SetProperty(ref this.isPlaylist, value, "IsPlaylist");
            }
        }
        #endregion

        #region IsEnable Stop
        private bool isEnableStop;
        /// <summary>
        /// Bound to the Stop button; it turns true once Play, Next, Previous or PlayIndex runs and
        /// false after Init and Stop.
        /// </summary>
        public bool IsEnableStop
        {
            set
            {
                this.SetProperty(ref this.isEnableStop, value, () => this.IsEnableStop);
            }

            get
            {
                return this.isEnableStop;
            }
        }


        #endregion
        #region Text Button Play
        private string textButtonPlay;
        /// <summary>
        /// Holds the Play or Pause resource text, the opposite of what the player is doing, e.g.
        /// Pause while playing.
        /// </summary>
        public string TextButtonPlay
        {
            get { return textButtonPlay; }
            private set
            {
                this.SetProperty(ref this.textButtonPlay, value, () => this.TextButtonPlay);
            }
        }
        #endregion
        #region Current Time
        /// <summary>
        /// CurrentTime
        /// </summary>
        private TimeSpan currentTime;

        public TimeSpan CurrentTime
        {
            set
            {
                this.SetProperty(ref this.currentTime, value, () => this.CurrentTime);
                // RemainTime has no field of its own, so its change is raised whenever CurrentTime
                // is set.
                OnPropertyChanged(() => this.RemainTime);

            }
            get
            {
                return currentTime;
            }
        }

        #endregion

        #region Total time
        private TimeSpan totalTime;
        public TimeSpan TotalTime
        {
            get { return totalTime; }
            set
            {
                // Set directly rather than through SetProperty, so a change is raised on every
                // timer tick even when the value is unchanged.
                totalTime = value;
                OnPropertyChanged(() => this.TotalTime);
            }
        }
        #endregion
        #region IsEnable Button Next
        private bool isEnableButtonNext;
        /// <summary>
        /// True when the player is not at the last file; Init, the player events and the navigation
        /// methods all recompute it.
        /// </summary>
        public bool IsEnableButtonNext
        {
            set
            {
                this.SetProperty(ref this.isEnableButtonNext, value, () => this.IsEnableButtonNext);
            }
            get
            {
                return isEnableButtonNext;
            }
        }
        #endregion
        #region IsEnable Button Previous
        private bool isEnableButtonPrevious;
        public bool IsEnableButtonPrevious
        {
            set
            {
                this.SetProperty(ref this.isEnableButtonPrevious, value, () => this.IsEnableButtonPrevious);
            }
            get
            {
                return isEnableButtonPrevious;
            }
        }
        #endregion

        /// <summary>
        /// Remain Time
        /// </summary>
        public string RemainTime
        {
            get
            {
                var current = this.CurrentTime;
                // Formats CurrentTime as hours, minutes, seconds and tenths; e.g. 75.25 s gives
                // "00:01:15.2" because the f specifier keeps only tenths.
                return TimeSpan.FromMilliseconds(current.TotalMilliseconds).ToString(@"hh\:mm\:ss\.f");
            }
        }



        private List<WELVINIAAudioFile> playList;
        /// <summary>
        /// Items passed to the constructor; Init reads them every time it runs.
        /// </summary>
        public List<WELVINIAAudioFile> PlayLists
        {
            get { return playList; }

        }

        /// <summary>
        /// Gets the play list tree.
        /// </summary>
        /// <value>
        /// The play list tree.
        /// </value>
        private List<SelectedAudioFile> playListTree;
        /// <summary>
        /// One node per play list entry, built only when a WELVINIAPlayList is among the items and
        /// null otherwise, which the handlers check before indexing.
        /// </summary>
        public List<SelectedAudioFile> PlayListTree
        {
            get
            {
                return playListTree;
            }
            set
            {
                this.SetProperty(ref this.playListTree, value, () => this.PlayListTree);

            }
        }
        /// <summary>
        /// Gets the icon pause play.
        /// </summary>
        /// <value>
        /// The icon pause play.
        /// </value>
        public string IconPausePlay
        {
            get
            {
                // Paly shows the pause image; Pause, Stop and Finished show the play image; no
                // player or any other status gives null. Play, Next, Previous, PlayIndex and Stop
                // raise its change after altering the state.
                if (mediaPlayer != null)
                {
                    if (mediaPlayer.PlayStatus == PlayStatus.Paly)
                    {
                        return "/WELVINIA.App;component/Images/player/Pause_24x24.png";
                    }
                    else if (mediaPlayer.PlayStatus == PlayStatus.Pause)
                    {
                        return "/WELVINIA.App;component/Images/player/Play_24x24.png";
                    }
                    else if (mediaPlayer.PlayStatus == PlayStatus.Stop)
                    {
                        return "/WELVINIA.App;component/Images/player/Play_24x24.png";
                    }
                    else if (mediaPlayer.PlayStatus == PlayStatus.Finished)
                    {
                        return "/WELVINIA.App;component/Images/player/Play_24x24.png";
                    }
                }
                return null;
            }
        }
        #endregion

        #endregion

        #region Constructor
        public PlayAudioFileViewModel()
        {

        }

        /// <summary>
        /// Stores the items and prepares a 1 ms timer whose ticks copy the player's times; the
        /// timer only starts when playback begins.
        /// </summary>
        public PlayAudioFileViewModel(List<WELVINIAAudioFile> playList)
        {
            try
            {
                this.playList = playList;

                timer = new DispatcherTimer();
                timer.Interval = TimeSpan.FromMilliseconds(1);
                timer.Tick += new EventHandler(timer_Tick);
            }
            catch
            {
                throw;
            }

        }
        #endregion

        #region Private Method
        void timer_Tick(object sender, EventArgs e)
        {
            // Ticks do nothing until Init has created the player.
            if (mediaPlayer != null)
            {
                this.CurrentTime = mediaPlayer.CurrentTime;
                this.TotalTime = mediaPlayer.LenghtFileTime;
            }

        }
        #endregion

        #region Public Method

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <returns></returns>
        public bool Init()
        {
            // Stays true unless a FileNotFoundException is caught; only then is playback skipped
            // and false returned.
            bool checkLoad = true;
            try
            {
                // Clearing lets a repeated Init rebuild the list rather than append to it.
                listAudioFile.Clear();
                this.TextButtonPlay = Resources.Play;
                foreach (var item in this.PlayLists)
                {
                    // A single message plays its target folder item's file with no silence after
                    // it.
                    if (item is DMRSDMessage)
                    {
                        var folderItem = ((DMRSDMessage)item).TargetSource as WELVINIAFolderItem;
                        audioFile = AudioFileFactory.CreateAudioFile(folderItem.Path);
                        audioFile.SlientTime = 0f;
                        listAudioFile.Add(audioFile);
                        audioFile.Dispose();
                    }
                    else if (item is WELVINIAPlayList)
                    {
                        // Each play list replaces PlayListTree, so with several play lists only
                        // the last one's tree remains.
                        this.PlayListTree = this.CreatePlayList(((WELVINIAPlayList)item).Items);
                        foreach (var media in ((WELVINIAPlayList)item).Items)
                        {
                            // Entries without a message or with an IDInNo of 0 or less add no
                            // audio file, though CreatePlayList still gives a tree node to any
                            // entry that has a message.
                            if (media != null && media.SDMessage != null && media.SDMessage.IDInNo > 0)
                            {
                                if (media.SDMessage.TargetSource != null && File.Exists(media.SDMessage.TargetSource.Path))
                                {
                                    audioFile = AudioFileFactory.CreateAudioFile(media.SDMessage.TargetSource.Path);

                                    // SilentTime is counted in tenths of a second; e.g. 25 becomes
                                    // 2.5f.
                                    audioFile.SlientTime = (float)(media.SilentTime * 0.1);

                                    listAudioFile.Add(audioFile);
                                    audioFile.Dispose();
                                }
                                else
                                {
                                    // A missing file is replaced by an empty WAVFile so that later
                                    // entries keep their positions in the list.
                                    audioFile = new WAVFile();
                                    audioFile.SlientTime = (float)(media.SilentTime * 0.1);

                                    listAudioFile.Add(audioFile);
                                }
                            }
                        }

                    }
                    else
                    {
                        // Any other item is played from its own Path; items with no path are
                        // skipped.
                        if (item != null && !string.IsNullOrEmpty(item.Path))
                        {
                            audioFile = AudioFileFactory.CreateAudioFile(item.Path);
                            audioFile.SlientTime = 0f;
                            listAudioFile.Add(audioFile);
                            audioFile.Dispose();
                        }

                    }
                }
                // Handlers are attached only when the player is first created, so calling Init
                // again does not subscribe them twice.
                if (mediaPlayer == null)
                {
                    mediaPlayer = new WELVINIAMediaPlayer();
                    mediaPlayer.PlayComplete += new PlayComleteEventHandler(mediaPlayer_PlayComplete);
                    mediaPlayer.AudioFileError += mediaPlayer_AudioFileError;
                    mediaPlayer.NextFile += mediaPlayer_NextFile;
                    mediaPlayer.StartIndex += new Action<int>(mediaPlayer_StartIndex);
                    mediaPlayer.ListAudioFile = listAudioFile;

                    // Written to the field, so no change is raised until the first timer tick or
                    // Stop.
                    totalTime = mediaPlayer.LenghtFileTime;
                }

                // Next starts enabled when the tree has two or more entries; e.g. three entries
                // enable it, while one entry leaves it as it was.
                if (this.PlayListTree != null && this.PlayListTree.Count > 1)
                {
                    this.IsEnableButtonNext = true;
                }

                // With exactly two entries whose second file is missing, Next is turned back off,
                // since nothing playable follows the first entry.
                if (this.PlayListTree != null && this.PlayListTree.Count == 2 && this.PlayListTree[1].SDMessage != null
                    && this.PlayListTree[1].SDMessage.TargetSource != null
                    && !File.Exists(this.PlayListTree[1].SDMessage.TargetSource.Path))
                {
                    this.IsEnableButtonNext = false;
                }

                this.IsEnableButtonPrevious = false;
                this.IsEnableStop = false;

                // Highlights the first entry so the tree shows what plays first.
                if (PlayListTree != null && PlayListTree.Count > 0)
                {
                    PlayListTree[0].IsSelected = true;
                }
            }
            catch (Exception ex)
            {
                // Only a missing file is handled here: the error is shown, the player is stopped
                // and disposed if it was playing, and CloseScreen lets the view close. Any other
                // exception propagates to the caller.
                if (ex is FileNotFoundException)
                {
                    CustomMessageBox.ShowDialogError(Resources.ErrorCodeSelectedAudioSourceNotExisted);
                    if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Paly)
                    {
                        mediaPlayer.Stop();
                        mediaPlayer.Dispose();
                    }
                    if (CloseScreen != null)
                    {
                        CloseScreen();
                    }
                }
                else
                {
                    throw;
                }

                checkLoad = false;
            }
            if (checkLoad)
            {
                // Play runs only after a successful load.
                this.Play();
            }
            return checkLoad;
        }

        /// <summary>
        /// Medias the player_ start index.
        /// </summary>
        /// <param name="index">The index.</param>
        void mediaPlayer_StartIndex(int index)
        {
            // Marks the entry the player starts with; index is used directly, so it has to fall
            // within the tree.
            if (this.PlayListTree != null)
            {
                this.PlayListTree[index].IsSelected = true;
            }
        }

        /// <summary>
        /// Handles the AudioFileError event of the mediaPlayer control.
        /// </summary>
        /// <param name="index">The index.</param>
        void mediaPlayer_AudioFileError(int index, StatusType statusType)
        {
            if (this.PlayListTree == null)
            {
                // Without a tree there is nothing to skip to, so playback stops.
                this.Stop();
                return;
            }
            // Turns the failing entry red in the tree.
            PlayListTree[index].Forceground = "#FF0000";
            // Example with four entries: an error at index 3 stops playback, while an error at
            // index 1 moves to 0 for Previous and to 2 for Back or any other status.
            if (index >= this.PlayListTree.Count - 1) // Reach the last item
            {
                this.Stop();
            }
            else if (statusType == StatusType.Back)
            {
                this.mediaPlayer_NextFile(index + 1);
            }
            else if (statusType == StatusType.Previous)
            {
                this.mediaPlayer_NextFile(index - 1);
            }
            else
            {
                this.mediaPlayer_NextFile(index + 1);
            }
        }

        private void mediaPlayer_NextFile(int index)
        {
            // Refreshes both buttons from the player's position, then selects the reported entry;
            // an index outside the tree, such as -1 after an error on the first entry, changes
            // only the buttons.
            this.IsEnableButtonNext = this.mediaPlayer.PositionFile == Position.Last ? false : true;
            this.IsEnableButtonPrevious = this.mediaPlayer.PositionFile == Position.First ? false : true;

            if (index >= 0 && index < this.PlayListTree.Count)
            {
                this.index = index;
                PlayListTree[index].IsSelected = true;
            }
        }

        /// <summary>
        /// Medias the player_ play complete.
        /// </summary>
        private void mediaPlayer_PlayComplete()
        {
            // The player is stopped unless it already reports Finished; the steps below then reset
            // the buttons and selection the same way Init does.
            if (mediaPlayer.PlayStatus != PlayStatus.Finished)
            {
                this.Stop();
            }
            if (this.PlayListTree != null && this.PlayListTree.Count > 1)
            {
                this.IsEnableButtonNext = true;
            }

            this.IsEnableButtonPrevious = false;

            if (PlayListTree != null && PlayListTree.Count > 0)
            {
                PlayListTree[0].IsSelected = true;
            }
            if (this.PlayListTree != null && this.PlayListTree.Count == 2 && this.PlayListTree[1].SDMessage != null
                && this.PlayListTree[1].SDMessage.TargetSource != null
                && !File.Exists(this.PlayListTree[1].SDMessage.TargetSource.Path))
            {
                this.IsEnableButtonNext = false;
            }
        }
        protected void Play()
        {
            // When IsPlayList is false, the last built file has to exist; otherwise an error is
            // shown and nothing changes.
            if (!this.IsPlayList && !File.Exists(audioFile.Path))
            {
                CustomMessageBox.ShowDialogError(Resources.ErrorCodeInvalidPath);
                return;
            }
            // Toggles playback: while playing it pauses and halts the timer, otherwise it starts
            // at CurrentTime, so play after pause resumes, and play after Stop starts from zero.
            if (mediaPlayer.PlayStatus == PlayStatus.Paly)
            {
                timer.Stop();
                mediaPlayer.Pause();
                this.TextButtonPlay = Resources.Play;
            }
            else if (mediaPlayer.PlayStatus == PlayStatus.Stop
                || mediaPlayer.PlayStatus == PlayStatus.Finished
                || mediaPlayer.PlayStatus == PlayStatus.Pause)
            {
                timer.Start();
                mediaPlayer.PlayStartTime = this.CurrentTime;
                mediaPlayer.Play();
                this.TextButtonPlay = Resources.Pause;
            }
            this.IsEnableStop = true;
            OnPropertyChanged(() => this.IconPausePlay);
        }

        private void Next()
        {
            // Restarts the timer and advances the player; the buttons then follow its new
            // position, with Next off at the last file and Previous off at the first.
            if (timer != null)
            {
                timer.Start();
            }
            mediaPlayer.Next();
            this.IsEnableButtonNext = this.mediaPlayer.PositionFile == Position.Last ? false : true;
            this.IsEnableButtonPrevious = this.mediaPlayer.PositionFile == Position.First ? false : true;
            this.TextButtonPlay = Resources.Pause;
            this.IsEnableStop = true;
            OnPropertyChanged(() => this.IconPausePlay);
        }

        /// <summary>
        /// Plays the index.
        /// </summary>
        /// <param name="index">The index.</param>
        private void PlayIndex(int index)
        {
            // Jumps the player to the chosen index and starts the timer, then updates the buttons
            // and text as Next does.
            if (timer != null)
            {
                timer.Tick += new EventHandler(timer_Tick);
                timer.Start();
            }
            mediaPlayer.Goto(index);

            this.IsEnableButtonNext = this.mediaPlayer.PositionFile == Position.Last ? false : true;
            this.IsEnableButtonPrevious = this.mediaPlayer.PositionFile == Position.First ? false : true;
            this.TextButtonPlay = Resources.Pause;
            this.IsEnableStop = true;
            OnPropertyChanged(() => this.IconPausePlay);
        }

        private void Previous()
        {
            // Same steps as Next, but moves the player back one file.
            if (timer != null)
            {
                timer.Start();
            }
            mediaPlayer.Previous();

            this.IsEnableButtonNext = this.mediaPlayer.PositionFile == Position.Last ? false : true;
            this.IsEnableButtonPrevious = this.mediaPlayer.PositionFile == Position.First ? false : true;
            this.TextButtonPlay = Resources.Pause;
            this.IsEnableStop = true;
            OnPropertyChanged(() => this.IconPausePlay);
        }

        private void Stop()
        {
            // Resetting the position makes the next Play start from the beginning; the player
            // itself is stopped only if it is playing or paused.
            this.CurrentTime = new TimeSpan();
            if (mediaPlayer.PlayStatus == PlayStatus.Paly)
            {
                mediaPlayer.Stop();
            }
            else if (mediaPlayer.PlayStatus == PlayStatus.Pause)
            {
                mediaPlayer.Stop();
            }
            timer.Stop();
            // The field is written and its change raised by hand, which has the same effect as
            // going through the private setter.
            this.textButtonPlay = Resources.Play;
            OnPropertyChanged(() => this.TextButtonPlay);
            // TotalTime goes back to the duration of the last file Init built, which is not
            // necessarily the file just played.
            this.TotalTime = audioFile.Duration;
            this.IsEnableStop = false;
            OnPropertyChanged(() => this.IconPausePlay);
        }
        private List<SelectedAudioFile> CreatePlayList(List<DMRSDMessage> listAudioFile)
        {
            // Wraps each message in a node wired to audio_SelectedPlay, keeping its silent time;
            // null or empty input gives an empty list.
            List<SelectedAudioFile> listAudioTree = new List<SelectedAudioFile>();
            if (listAudioFile != null && listAudioFile.Count > 0)
            {
                foreach (var audioFile in listAudioFile)
                {
                    var item = new SelectedAudioFile() { SDMessage = audioFile };
                    item.SelectedPlay += new Action<Object>(audio_SelectedPlay);
                    item.SilentTime = audioFile.SilentTime;
                    listAudioTree.Add(item);
                }
            }
            return listAudioTree;
        }

        private List<SelectedAudioFile> CreatePlayList(List<DMRSDMessageInPlayList> listAudioFile)
        {
            // Skips entries without a message; nodes whose message has no target source are shown
            // but not wired to audio_SelectedPlay, so selecting them plays nothing.
            List<SelectedAudioFile> listAudioTree = new List<SelectedAudioFile>();
            if (listAudioFile != null && listAudioFile.Count > 0)
            {
                foreach (var audioFile in listAudioFile)
                {
                    if (audioFile.SDMessage != null)
                    {
                        var item = new SelectedAudioFile() { SDMessage = audioFile.SDMessage };

                        if (audioFile.SDMessage.TargetSource != null)
                        {
                            item.SelectedPlay += new Action<Object>(audio_SelectedPlay);
                        }

                        item.SilentTime = audioFile.SilentTime;
                        listAudioTree.Add(item);
                    }
                }
            }
            return listAudioTree;
        }

        void audio_SelectedPlay(Object obj)
        {
            // Finds the clicked node's tree position and uses it as an index into listAudioFile,
            // so the two lists are taken to line up entry for entry.
            if (this.PlayListTree != null && this.PlayListTree.Count > 0)
            {
                int indexPlay = this.PlayListTree.IndexOf((SelectedAudioFile)obj);
                // A missing file at the last position returns at once; a missing file elsewhere
                // fails both tests as well, so only existing files reach PlayIndex.
                if (indexPlay != -1 && indexPlay == this.listAudioFile.Count - 1
                    && this.listAudioFile[indexPlay] != null
                    && this.listAudioFile[indexPlay] != null &&
                    !File.Exists(this.listAudioFile[indexPlay].Path))
                {
                    return;
                }
                else if (indexPlay != -1 && indexPlay <= listAudioFile.Count - 1
                    && this.listAudioFile[indexPlay] != null &&
                    File.Exists(listAudioFile[indexPlay].Path))
                {
                    PlayIndex(indexPlay);
                }
            }
        }
        #endregion

        #region Command

        #region Play
        private ICommand playCommand = null;

        public ICommand PlayCommand
        {
            get
            {
                // Each command is created on first access, and the same instance is returned
                // afterwards.
                if (playCommand == null)
                {
                    playCommand = new DelegateCommand(param => Play());
                }
                return playCommand;
            }
        }
        #endregion

        #region Stop
        private ICommand stopCommand = null;

        public ICommand StopCommand
        {
            get
            {
                if (stopCommand == null)
                {
                    stopCommand = new DelegateCommand(param => Stop());
                }
                return stopCommand;
            }
        }
        #endregion

        #region Next
        private ICommand nextCommand = null;

        public ICommand NextCommand
        {
            get
            {
                if (nextCommand == null)
                {
                    nextCommand = new DelegateCommand(param => Next());
                }
                return nextCommand;
            }
        }
        #endregion

        #region Previous
        private ICommand previousCommand = null;

        public ICommand PreviousCommand
        {
            get
            {
                if (previousCommand == null)
                {
                    previousCommand = new DelegateCommand(param => Previous());
                }
                return previousCommand;
            }
        }
        #endregion
        #endregion

        public void Closing()
        {
            // Stops and disposes the player only while it is playing; a paused or stopped player
            // is left as it is.
            if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Paly)
            {
                mediaPlayer.Stop();
                mediaPlayer.Dispose();
            }
        }
    }
}
