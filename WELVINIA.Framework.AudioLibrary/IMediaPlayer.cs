using System;
using System.Collections.Generic;

namespace WELVINIA.Framework.AudioLibrary
{
    /// <summary>
    /// Interface định nghĩa các phương thức cho phát file âm thanh. 
    /// Hỗ trợ mp3, wav
    /// </summary>
    public interface IMediaPlayer
    {
        #region Events
        /// <summary>Phát xong file</summary>
        event PlayComleteEventHandler PlayComplete;
        /// <summary>
        /// Hàm xảy ra khi phát file bị lỗi.
        /// </summary>
        event Action<int, StatusType> AudioFileError;
        /// <summary>
        /// Sự kiện xảy ra khi muốn gọt một file.
        /// </summary>
        event Action<int> StartIndex;
        /// <summary>
        /// Handlers get one int, as StartPlayFileByIndexEventHandler declares.
        /// </summary>
        event StartPlayFileByIndexEventHandler NextFile;
        #endregion
        #region Members
        /// <summary>
        /// Danh sách catsec AudioFile làm thành một Block cụng thể
        /// </summary>
        List<AudioFile> ListAudioFile { get; set; }
        /// <summary>
        /// File ghi âm hiện tại
        /// </summary>
        AudioFile CurrentAudio { get; set; }
        /// <summary>
        /// Thời gian đã phát của file hiện tại
        /// </summary>
        TimeSpan CurrentTime { get; set; }
        /// <summary>
        /// Tổng thời gian của file đang phát
        /// </summary>
        TimeSpan LenghtFileTime { get; set; }
        /// <summary>
        /// Trạng thái file đang phát
        /// </summary>
        PlayStatus PlayStatus { get; set; }
        /// <summary>
        /// Mức độ tiến trình căn cứ theo file và chia 3 mức:
        ///     + Lạc hậu (Lag)
        ///     + Hiện tại (Real)
        ///     + Vượt lên (Over)
        /// </summary>
        Position PositionFile { get; set; }
        #endregion
        #region Methods
        /// <summary>
        /// Phát file
        /// </summary>
        void Play();
        /// <summary>
        /// Tạm dừng file
        /// </summary>
        void Pause();
        /// <summary>
        /// Dừng file
        /// </summary>
        void Stop();
        /// <summary>
        /// Trở về file
        /// </summary>
        void Next();
        /// <summary>
        /// The interface sets no rule for an index outside ListAudioFile; each implementation
        /// decides what happens then.
        /// </summary>
        void Goto(int index);
        /// <summary>
        /// Lên file
        /// </summary>
        void Previous();
        /// <summary>
        /// IMediaPlayer does not extend IDisposable, so a using statement cannot take it. Callers
        /// have to call Dispose themselves.
        /// </summary>
        void Dispose();
        /// <summary>
        /// Same pair as in IPlayer, but IMediaPlayer does not extend IPlayer, so a class that
        /// implements both must provide each one. Nothing here keeps the start before the end.
        /// </summary>
        TimeSpan PlayStartTime { get; set; }
        TimeSpan PlayEndTime { get; set; } 
        #endregion
    }
    /// <summary>
    /// Delegate type of NextFile; the int is the index the event passes on.
    /// </summary>
    public delegate void StartPlayFileByIndexEventHandler(int index);
    /// <summary>
    /// Mức độ tiến trình của file đang phát.
    /// Căn cứ vào file
    /// </summary>
    public enum Position
    {
        /// <summary>Lùi ở mức 10% so với file chỉ định [Begin]</summary>
        Begin,
        /// <summary>Đang phát không vượt lên hay tụt lại so với file chỉ định [None]</summary>
        None,
        /// <summary>Vượt lên ở mức 10% file chỉ định [End]</summary>
        End,
        /// <summary>The first file of the list is playing [First]</summary>
        First,
        /// <summary>The last file of the list is playing [Last]</summary>
        Last
    }
    /// <summary>
    /// Trạng thái file troong lúc phát.
    /// </summary>
    public enum StatusType
    {
        /// <summary>Không có trạng thái[None]</summary>
        None,
        /// <summary>Phát lùi lại file trước[Previous]</summary>
        Previous,
        /// <summary>Phát đến file tiếp theo[Next]</summary>
        Next,
        /// <summary>Moving on after a file that could not be played [Back]</summary>
        Back
    }
}
