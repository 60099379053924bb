/*
 * Plays one wav file through the WPF MediaPlayer while a DispatcherTimer polls its position to
 * keep CurrentTimeSpan and LenghtFileTimeSpan current. The reported length can run past the audio
 * by a trailing silence, or be cut short by PlayEndTime. When the tracked time reaches that
 * length, the tick handler calls Stop, which raises PlayComplete. The status field gates every
 * transition: Play acts only from None, Pause or Stop, Pause only from Playing, and Stop from
 * anything but Stop. PlayStartTime and PlayEndTime must be set before a fresh Play to take effect.
 */
using System;
using System.IO;
using WELVINIA.Framework.AudioLibrary.Trimming;
using System.Windows.Media;
using System.Windows.Threading;

namespace WELVINIA.Framework.AudioLibrary
{
    public class WAVPlayer : IPlayer
    {
        /// <summary>
        /// Thời gian của file cần phát
        /// </summary>
        public TimeSpan LenghtFileTimeSpan
        {
            get
            {
                return lengfileTimeSpan;
            }
            set
            {
                lengfileTimeSpan = value;
            }
        }
        /// <summary>
        /// Thời gian hiện tại đã phát
        /// </summary>
        public TimeSpan CurrentTimeSpan
        {
            get
            {
                return currentTimeSpan;
            }
            set
            {
                currentTimeSpan = value;
            }
        }
        /// <summary>
        /// Trạng thái phát
        /// </summary>
        public PlayStatus PlayStatus
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// PlayStartTime is applied only when Play opens the file, not on resume. A positive
        /// PlayEndTime replaces the computed length in timer_Tick, measured from the file start.
        /// </summary>
        public TimeSpan PlayStartTime { get => playStartTime; set => playStartTime = value; }
        public TimeSpan PlayEndTime { get => playEndTime; set => playEndTime = value; }

        #region Fields
        /// <summary>
        /// MediaPlayer là đối tượng điều khiển phát file mp3, wav.
        /// </summary>
        MediaPlayer mediaPlayer = new MediaPlayer();
        /// <summary>
        /// Đối tượng Timer
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Đường dẫn file phát.
        /// </summary>
        string Path = "";
        private TimeSpan lengfileTimeSpan;
        private TimeSpan currentTimeSpan;
        private PlayStatus status;
        private TimeSpan playStartTime;
        private TimeSpan playEndTime;
        #endregion
        #region Event
        public event PlayComleteEventHandler PlayComplete;
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path">Đường dẫn file cần phát.</param>
        /// <exception cref="InvalidPathFileAudioException">Đường dẫn file phát trống hoặc file không tồn tại.</exception>
        /// <exception cref="NotImplementedException">Chỉ hỗ trợ file wav.</exception>
        public WAVPlayer(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    throw new InvalidPathFileAudioException("File path is invalid");
                }
                FileInfo fileInfo = new FileInfo(path);
                if (!fileInfo.Extension.Contains("wav"))
                {
                    throw new NotImplementedException("Only support is wav file");
                }
                Path = path;
                timer.Interval = TimeSpan.FromMilliseconds(10);
                timer.Tick += timer_Tick;
            }
            catch (InvalidPathFileAudioException invalidFileEx)
            {
                throw new InvalidPathFileAudioException(invalidFileEx.Message);
            }
            catch (NotImplementedException notImpEx)
            {
                throw new NotImplementedException(notImpEx.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path">Đường dẫn file cần phát.</param>
        /// <param name="slientTime">Thời gian im lặng sau khi phát xong file kể từ thời điểm hiện tại.</param>
        /// <exception cref="InvalidPathFileAudioException">Đường dẫn file phát trống hoặc file không tồn tại.</exception>
        /// <exception cref="NotImplementedException">Chỉ hỗ trợ file wav.</exception>
        /// <exception cref="InvalidDataException">Thời gian im lặng không hợp lệ.</exception>
        public WAVPlayer(string path, float slientTime)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    throw new InvalidPathFileAudioException("File path is invalid");
                }
                // The extension is lowercased before the check, so "a.WAV" is accepted here.
                if (!new FileInfo(path).Extension.ToLower().Contains("wav"))
                {
                    throw new NotImplementedException("Only support is wav file");
                }

                // Zero is allowed and gives no silence. Only negative values are rejected.
                if (slientTime < 0)
                {
                    throw new InvalidDataException("slientTime is invalid ");
                }

                Path = path;
                this.slientTime = slientTime;
                timer.Interval = TimeSpan.FromMilliseconds(50);
                timer.Tick += timer_Tick;
            }
            catch
            {
                throw;
            }
        }

        private float slientTime = 0;

        /// <summary>
        /// Hàm Tick của Timer
        /// Update lại thông tin CurrentTimeSpan, LenghtFileTimeSpan.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (mediaPlayer.Source != null)
            {
                if (mediaPlayer.NaturalDuration.HasTimeSpan)
                {
                    // Recomputed every tick because NaturalDuration is known only after the media
                    // opens. Example: a 3 s file with slientTime 2 gives a length of 5 s, unless
                    // PlayEndTime is positive.
                    LenghtFileTimeSpan = (PlayEndTime.TotalMilliseconds > 0) ? PlayEndTime : mediaPlayer.NaturalDuration.TimeSpan.Add(TimeSpan.FromSeconds(slientTime));

                    // Once the media position reaches the end of the audio, time keeps advancing
                    // in 50 ms steps so the silence is counted. With slientTime 2, that takes
                    // about 40 ticks.
                    if (mediaPlayer.NaturalDuration.TimeSpan <= mediaPlayer.Position
                        && currentTimeSpan.TotalMilliseconds < lengfileTimeSpan.TotalMilliseconds)
                    {
                        currentTimeSpan = currentTimeSpan.Add(TimeSpan.FromMilliseconds(50));
                    }
                    else
                        if (mediaPlayer.Position == new TimeSpan(0) &&
                        currentTimeSpan.TotalMilliseconds < lengfileTimeSpan.TotalMilliseconds)
                    {
                        currentTimeSpan = currentTimeSpan.Add(TimeSpan.FromMilliseconds(50));
                    }
                    else
                    {
                        // Otherwise the tracked time follows the real media position, correcting
                        // any drift from the fixed steps.
                        currentTimeSpan = mediaPlayer.Position;
                    }
                    // Nếu hoàn thành phát
                    if (LenghtFileTimeSpan <= currentTimeSpan)
                    {
                        currentTimeSpan = new TimeSpan(0, 0, 0);
                        lengfileTimeSpan = new TimeSpan(0, 0, 0);
                        Stop();
                    }
                }
            }
        }
        /// <summary>
        /// Phát file
        /// </summary>
        public void Play()
        {
            // Playing is excluded, so a second Play call while playing does nothing.
            if (status == PlayStatus.Pause || status == PlayStatus.Stop || status == PlayStatus.None)
            {
                if (!string.IsNullOrEmpty(Path))
                {
                    // Resuming from Pause skips Open, so playback continues from where it stopped.
                    if (status != PlayStatus.Pause)
                    {
                        mediaPlayer.Open(new Uri(Path));
                    }
                    // The handler is removed before being added so it is attached exactly once.
                    // The constructor attaches it and Stop detaches it.
                    timer.Tick -= timer_Tick;
                    timer.Tick += timer_Tick;
                    timer.Start();
                    mediaPlayer.Play();
                    // Seeking happens after Play and only on a fresh open, so a resume keeps its
                    // paused position.
                    if (status != PlayStatus.Pause && PlayStartTime.TotalMilliseconds > 0)
                    {
                        mediaPlayer.Position = PlayStartTime;
                    }
                    status = PlayStatus.Playing;
                }
            }
        }
        /// <summary>
        /// Tạm dừng phát file
        /// </summary>
        public void Pause()
        {
            if (status == PlayStatus.Playing)
            {
                // Stopping the timer freezes CurrentTimeSpan while paused.
                timer.Stop();
                if (mediaPlayer.CanPause)
                {
                    mediaPlayer.Pause();
                }
                status = PlayStatus.Pause;
            }
        }
        /// <summary>
        /// Dừng phát file.
        /// </summary>
        public void Stop()
        {
            // The guard raises PlayComplete at most once per stop. Calling Stop before any Play,
            // with status None, still raises it.
            if (status != PlayStatus.Stop)
            {
                timer.Stop();
                mediaPlayer.Stop();
                // Close releases the file. The next Play therefore reopens it, because status is
                // then Stop.
                mediaPlayer.Close();
                currentTimeSpan = new TimeSpan(0, 0, 0);
                lengfileTimeSpan = new TimeSpan(0, 0, 0);
                status = PlayStatus.Stop;

                // Ticks no longer update state until Play attaches the handler again.
                timer.Tick -= timer_Tick;
                timer.IsEnabled = false;
                if (PlayComplete != null)
                {
                    PlayComplete();
                }
            }
        }
        /// <summary>
        /// Thanh lý
        /// </summary>
        public void Dispose()
        {
            // Only the first call does anything, because timer is set to null. The MediaPlayer is
            // not stopped or closed here.
            if (timer != null)
            {
                timer.IsEnabled = false;
                timer = null;
                mediaPlayer = null;
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }
    }
}
