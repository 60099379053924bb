using System;

namespace WELVINIA.Framework.AudioLibrary
{
    public delegate void OnUpdateProgress();
    /// <summary>
    /// Used by PlayComplete in both IPlayer and IMediaPlayer, so one handler method can serve
    /// either player.
    /// </summary>
    public delegate void PlayComleteEventHandler();
    /// <summary>
    /// Trạng thái phát file
    /// </summary>
    public enum PlayStatus
    {
        /// <summary>Không xác định</summary>
        None,
        /// <summary>Đang phát</summary>
        Playing,
        /// <summary>Dừng tạm thời</summary>
        Pause,
        /// <summary>Dừng phát</summary>
        Stop,
        /// <summary>Playing (other spelling)</summary>
        Paly = Playing,
        /// <summary>Stopped (other spelling)</summary>
        Stopped = Stop,
        /// <summary>The whole list has been played</summary>
        Finished = Stop + 1
    }
    /// <summary>
    /// Lệnh phương thức cho phát file ghi âm
    /// </summary>
    public interface IPlayer
    {
        #region Event
        /// <summary>
        /// Xảy ra khi phát hoàn thành file.
        /// </summary>
        event PlayComleteEventHandler PlayComplete;
        #endregion
        #region Members
        /// <summary>
        /// Chiều dài file cần phát
        /// </summary>
        TimeSpan LenghtFileTimeSpan { get; set; }
        /// <summary>
        /// Thời gian đã phát
        /// </summary>
        TimeSpan CurrentTimeSpan { get; set; }
        /// <summary>
        /// Trạng thái file hiện tại
        /// </summary>
        PlayStatus PlayStatus { get; set; }
        /// <summary>
        /// Nothing in the interface keeps PlayStartTime at or before PlayEndTime, or both within
        /// LenghtFileTimeSpan.
        /// </summary>
        TimeSpan PlayStartTime { get; set; }
        TimeSpan PlayEndTime { get; set; } 
        #endregion
        #region Method
        /// <summary>
        /// Phát file
        /// </summary>
        void Play();
        /// <summary>
        /// Tạm dừng 
        /// </summary>
        void Pause();
        /// <summary>
        /// Dừng phát
        /// </summary>
        void Stop();
        /// <summary>
        /// IPlayer does not extend IDisposable, so a using statement cannot take it and Dispose
        /// must be called directly.
        /// </summary>
        void Dispose();
        #endregion
    }
}
