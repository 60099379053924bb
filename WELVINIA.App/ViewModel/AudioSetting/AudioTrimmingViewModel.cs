/*
 * Backs a trim editor for one WAV file: start and end time pickers, a preview player, and a trim
 * that runs on a background thread behind a modal progress dialog. Whenever either time changes,
 * the shown output duration and estimated size are recomputed from the two times and the file's
 * format. Play toggles the player over the selected range and reports start and stop through
 * OnPlayAudio. TrimmingFile reopens the source, validates the output name, writes the range to a
 * new file next to the source, and deletes that output again if the user cancels.
 */
using WELVINIA.App.View;
using WELVINIA.Framework.AudioLibrary;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Validation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    public class AudioTrimmingViewModel : ViewModelBase
    {
        public event Action<bool> OnPlayAudio;
        private AudioFile audioFile;
        /// <summary>
        /// Created once in Init and never replaced; its play list holds a single audio file that is
        /// reopened from the same path.
        /// </summary>
        private IMediaPlayer mediaPlayer;
        private ShowProgress showWait;
        private Thread newThread;
        /// <summary>
        /// Set by the cancel handler before it aborts the worker, so the worker's catch can tell a
        /// user cancel from a real failure.
        /// </summary>
        private bool isCanThread;

        #region UI

        private string textButtonPlay;

        public string TextButtonPlay
        {
            set { SetProperty(ref textButtonPlay, value, "TextButtonPlay"); }
            get { return textButtonPlay; }
        }

        /// <summary>
        /// Returns the stop image while playing and the play image in every other state, including
        /// when there is no player.
        /// </summary>
        public override string Icon
        {
            get
            {
                if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Playing)
                    return "/WELVINIA.App;component/Images/player/icon_stop.png";

                else if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Stopped)
                    return "/WELVINIA.App;component/Images/parts_sabun/icon_play.png";

                else return "/WELVINIA.App;component/Images/parts_sabun/icon_play.png";
            }
        }

        public bool IsEnable
        {

            get
            {

                if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Playing)
                {
                    return false;
                }
                return true;
            }
        }

        private string path;
        public string Path
        {
            get
            {
                return path;
            }
            set
            {
                path = value;
            }
        }
        private string outputduration;
        public string OutputDuration
        {
            set { SetProperty(ref outputduration, value, "OutputDuration"); }
            get { return outputduration; }
        }

        private TimeSpan duration;

        public TimeSpan Duration
        {
            set
            {
                // Truncates to whole tenths of a second: 12,345.6 ms becomes (int)12345 / 100 *
                // 100 = 12,300 ms.
                value = TimeSpan.FromMilliseconds((int)value.TotalMilliseconds / 100 * 100);
                SetProperty(ref duration, value, "Duration");
            }
            get { return duration; }
        }

        private string size;

        public string Size
        {
            set { SetProperty(ref size, value, "Size"); }
            get { return size; }
        }

        public TimeTrimmingFileViewModel StartTime { get; set; }
        public TimeTrimmingFileViewModel EndTime { get; set; }


        private string outputfileName;
        public string OutputFileName
        {
            set
            {
                // Appends the extension unless the lower-cased name already ends in .wav, e.g.
                // "clip" becomes "clip.wav" and "CLIP.WAV" is kept as it is. Any value that is set
                // is therefore non-empty, so the field is empty only before the first assignment.
                if (!value.ToLower().ToString().EndsWith(".wav"))
                    value = value + ".wav";
                SetProperty(ref outputfileName, value, "OutputFileName");
            }
            get { return outputfileName; }
        }

        private bool isEnablePlay;
        public bool IsEnablePlay
        {
            get
            {
                // A zero-length selection disables play whatever the stored flag says, so the
                // result depends on both times as well as the field.
                return ((TimeSpan.FromMilliseconds(EndTime.Time - StartTime.Time).TotalMilliseconds == 0) ? false : true) && isEnablePlay;
            }
            set
            {
                SetProperty(ref isEnablePlay, value, "IsEnablePlay");
                // Raised again explicitly because the getter combines the flag with the times, so
                // bindings re-read the combined value.
                OnPropertyChanged("IsEnablePlay");
            }

        }
        #endregion

        #region Constructor

        /// <summary>
        /// The order matters: Duration is needed by Init, and both time pickers must exist and be
        /// subscribed before Init sets their times.
        /// </summary>
        public AudioTrimmingViewModel(string path)
        {
            try
            {
                this.path = path;
                audioFile = AudioFileFactory.CreateAudioFile(path);
                TextButtonPlay = Resources.Play;
                Duration = audioFile.Duration;

                EndTime = new TimeTrimmingFileViewModel();
                StartTime = new TimeTrimmingFileViewModel();
                EndTime.ChangeTimes += StartTime_ChangeTimes;
                StartTime.ChangeTimes += StartTime_ChangeTimes;
                Init(path);
            }
            catch
            {
                throw;
            }



        }

        /// <summary>
        /// Handles changes to both the start and end pickers.
        /// </summary>
        private void StartTime_ChangeTimes()
        {

            OutputDuration = TimeSpan.FromMilliseconds(EndTime.Time - StartTime.Time).ToString(@"hh\:mm\:ss\.f");
            // GetSize returns bytes per second divided by 1024 and is multiplied by the selection
            // in milliseconds. For 44.1 kHz stereo 16-bit audio that gives 172.27; a 10,000 ms
            // selection then gives 1,722,656, which is passed to the size formatter.
            Size = Converter.FileSizeConverter.FileSizeToString((long)Math.Round(GetSize() * TimeSpan.FromMilliseconds(EndTime.Time - StartTime.Time).TotalMilliseconds, 3));
            OnPropertyChanged("IsEnablePlay");

        }

        private void Init(string path)
        {
            try
            {

                Duration = audioFile.Duration;
                OutputDuration = audioFile.Duration.ToString(@"hh\:mm\:ss\.f");
                // The selection starts as the whole file: end at its full length and start at
                // zero.
                EndTime.Time = audioFile.Duration.TotalMilliseconds;
                EndTime.Duration = Duration;

                StartTime.Time = 0;
                StartTime.Duration = Duration;
                StartTime.Init();
                EndTime.Init();



                if (mediaPlayer == null)
                {
                    ObservableCollection<AudioFile> items = new ObservableCollection<AudioFile>();
                    mediaPlayer = new WELVINIAMediaPlayer();
                    // The file opened in the constructor is disposed and the path is reopened, so
                    // the player gets its own AudioFile instance in a one-item list.
                    audioFile.Dispose();
                    audioFile = AudioFileFactory.CreateAudioFile(path);
                    items.Add(audioFile);
                    mediaPlayer.ListAudioFile = items.ToList();

                }
                // Sets the field directly, so no change notification is raised here.
                isEnablePlay = true;
            }
            catch
            {
                throw;
            }

        }

        #endregion

        #region Method

        /// <summary>
        /// Returns 0 through max inclusive, which is max + 1 items; a negative max gives an empty
        /// collection.
        /// </summary>
        private ObservableCollection<int> Generate(int max)
        {
            ObservableCollection<int> items = new ObservableCollection<int>();
            for (int i = 0; i <= max; i++)
            {
                items.Add(i);
            }
            return items;
        }
        /// <summary>
        /// Maps each index to its value in tenths of a second, e.g. max 3 gives {0:0, 1:100, 2:200,
        /// 3:300}.
        /// </summary>
        private Dictionary<int, int> GenerateMilli(int max)
        {
            Dictionary<int, int> dics = new Dictionary<int, int>();
            for (int i = 0; i <= max; i++)
            {
                dics.Add(i, i * 100);
            }
            return dics;
        }

        public bool TrimmingFile()
        {

            if (string.IsNullOrEmpty(OutputFileName))
            {
                CustomMessageBox.ShowDialogWarning(WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeInvalidFileName);
                return false;
            }
            // The file is reopened here because Closing disposes it before this call, and
            // ValidateFileName needs audioFile.Path.
            audioFile = AudioFileFactory.CreateAudioFile(path);
            if (!ValidateFileName())
            {
                return false;
            }

            if (audioFile != null)
            {
                try
                {
                    Exception returnException = null;
                    isCanThread = false;
                    showWait = new ShowProgress();

                    showWait.Title = Resources.TitleProgressTrimming;
                    showWait.Content = Resources.ContentProgresTrimming;
                    showWait.CancelHandler += showWait_CancelHandler;

                    // The worker only trims and then closes the dialog through the UI dispatcher;
                    // an exception is stored and rethrown after the dialog closes, unless the trim
                    // was cancelled.
                    newThread = new Thread(() =>
                    {
                        try
                        {
                            audioFile.Trim(System.IO.Path.GetDirectoryName(audioFile.Path) + "\\" + OutputFileName, TimeSpan.FromMilliseconds(StartTime.Time), TimeSpan.FromMilliseconds(EndTime.Time));
                        }
                        catch (Exception ex)
                        {
                            if (!isCanThread)
                                returnException = ex;
                        }
                        audioFile.Dispose();
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (showWait != null)
                            {
                                showWait.Close();
                            }
                        });

                    });
                    // STA apartment state is set before Start, since it cannot be changed once the
                    // thread runs.
                    newThread.SetApartmentState(ApartmentState.STA);
                    newThread.Start();

                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // ShowDialog blocks this call until the worker or the cancel handler
                        // closes the dialog, so the checks below run only after the trim has
                        // ended.
                        showWait.ShowDialog();
                    });

                    if (returnException != null)
                    {
                        throw returnException;
                    }

                    if (isCanThread)
                    {
                        // After a cancel the partly written output is deleted and the method
                        // reports failure.
                        File.Delete(System.IO.Path.GetDirectoryName(audioFile.Path) + "\\" + OutputFileName);
                        return false;
                    }

                    return true;
                }
                catch
                {
                    throw;
                }

            }
            return false;
        }

        /// <summary>
        /// The flag is set before Abort so the ThreadAbortException caught in the worker is not
        /// stored as a failure. Because that exception is raised again when the worker's catch
        /// ends, the worker skips its own dispose and close, so this handler closes the dialog
        /// itself after Join has waited for the worker to stop.
        /// </summary>
        private void showWait_CancelHandler()
        {
            if (newThread != null)
            {
                isCanThread = true;
                newThread.Abort();
                newThread.Join();

            }

            if (showWait != null)
            {
                showWait.Close();
            }
        }

        /// <summary>
        /// Toggles playback: from Stopped or None it plays from the start time to the end time and
        /// reports true; while Playing it stops and reports false. Any other status changes nothing
        /// but the icon and enable bindings.
        /// </summary>
        private void Play()
        {
            if (mediaPlayer != null)
            {
                if (mediaPlayer.PlayStatus == PlayStatus.Stopped || mediaPlayer.PlayStatus == PlayStatus.None)
                {
                    mediaPlayer.PlayStartTime = TimeSpan.FromMilliseconds(StartTime.Time);
                    mediaPlayer.PlayEndTime = TimeSpan.FromMilliseconds(EndTime.Time);

                    mediaPlayer.Play();
                    // Fires when the range has finished playing, and resets the button to the play
                    // state just as a manual stop does.
                    mediaPlayer.PlayComplete += new PlayComleteEventHandler(() =>
                    {
                        mediaPlayer.Stop();
                        TextButtonPlay = Resources.Play;
                        OnPropertyChanged("Icon");
                        OnPropertyChanged("IsEnable");
                        if (OnPlayAudio != null)
                        {
                            OnPlayAudio(false);
                        }
                    });

                    TextButtonPlay = Resources.Stop;
                    if (OnPlayAudio != null)
                    {
                        OnPlayAudio(true);

                    }

                }
                else if (mediaPlayer.PlayStatus == PlayStatus.Playing)
                {
                    mediaPlayer.Stop();
                    TextButtonPlay = Resources.Play;
                    if (OnPlayAudio != null)
                    {
                        OnPlayAudio(false);

                    }
                }
            }
            OnPropertyChanged("Icon");
            OnPropertyChanged("IsEnable");



        }

        private ICommand playICommand;
        public ICommand PlayICommand
        {
            get
            {
                if (playICommand == null) playICommand = new DelegateCommand(param => Play());
                return playICommand;
            }
        }
        /// <summary>
        /// Acts only while the player is playing; TextButtonPlay and OnPlayAudio are left as they
        /// are.
        /// </summary>
        public void Stop()
        {
            if (mediaPlayer != null && mediaPlayer.PlayStatus == PlayStatus.Playing)
            {
                mediaPlayer.Stop();
                OnPropertyChanged("Icon");
                OnPropertyChanged("IsEnable");
            }

        }


        /// <summary>
        /// Computes bytes per second from the WAV format chunk, divided by 1024, e.g. 44,100 × 2 ×
        /// (16 / 8) / 1024 = 172.27. It casts audioFile to WAVFile, and it returns 0 when there is
        /// no file.
        /// </summary>
        private double GetSize()
        {
            double rs = 0;
            if (audioFile != null)
            {

                double sampleRate = ((Framework.AudioLibrary.Trimming.Data.WaveFmtChunk)((WAVFile)audioFile).WaveFmtChunk).SampleRate;
                double channels = ((Framework.AudioLibrary.Trimming.Data.WaveFmtChunk)((WAVFile)audioFile).WaveFmtChunk).Channels;
                double bitsPerSample = ((Framework.AudioLibrary.Trimming.Data.WaveFmtChunk)((WAVFile)audioFile).WaveFmtChunk).BitsPerSample;

                rs = (sampleRate * channels * (bitsPerSample / 8)) / 1024.0;
            }

            return rs;
        }

        /// <summary>
        /// Releases only the audio file; the media player is not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (audioFile != null)
            {
                audioFile.Dispose();
            }
        }

        /// <summary>
        /// First checks the name against the WAV file-name rule, then checks that the full output
        /// path in the source folder is at most 256 characters long. Each failure shows its own
        /// error and returns false.
        /// </summary>
        private bool ValidateFileName()
        {
            var result = true;
            string dir = System.IO.Path.GetDirectoryName(audioFile.Path);

            if (StringValidation.ValidationNameFileWAV(OutputFileName))
            {
                string path = dir + "\\" + OutputFileName;
                if (StringValidation.ValidateStringLength(path, 256).Code != Infrastructure.Enums.ErrorCode.None)
                {
                    CustomMessageBox.ShowDialogError(WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeInvalidStringLength);
                    result = false;
                }
            }
            else
            {
                CustomMessageBox.ShowDialogError(WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeInvalidFolderNameCharacter);
                result = false;
            }
            return result;
        }
        #endregion
    }
}
