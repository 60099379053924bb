using WELVINIA.Framework.AudioLibrary.Trimming;
using WELVINIA.Framework.AudioLibrary.Trimming.Data;
using System;
using System.IO;

namespace WELVINIA.Framework.AudioLibrary
{
    /// <summary>
    /// Wraps an open wav file stream. Position and Read count bytes from the start of the data
    /// chunk, not from the start of the file. Both take lockObject so a clamp and the read or seek
    /// that uses it happen together.
    /// </summary>
    public class WAVFile : AudioFile, IDisposable
    {
        /// <summary>
        /// Vị trí kết thúc Header của file wav trong khi Play 
        /// </summary>
        public long DataPosition { get; set; }
        /// <summary>
        /// Kích thước phần Data. Đây là dữ liệu bằng âm thanh. 
        /// Phần này không chứa header
        /// </summary>
        public long DataChunkLength { get; set; }
        /// <summary>
        /// Thông tin phần data chunk trong header của file wav
        /// </summary>
        public WaveChunk WaveDataChunk { get; set; }
        /// <summary>
        /// Thông tin phần Riff chunk trong header của file wav.
        /// </summary>
        public WaveChunk WaveRiffChunk { get; set; }
        /// <summary>
        /// Thông tin phần format chunk trong header của file wav
        /// </summary>
        public WaveChunk WaveFmtChunk { get; set; }
        /// <summary>
        /// Dòng dữ liệu chứa header và data của file wav
        /// </summary>
        private Stream waveStream = null;
        /// <summary>
        /// Vị trí phát hiện tại trong file
        /// </summary>
        private long Position
        {
            get
            {
                // Vị trí phát hiện hiện tại = Dữ liệu header của file wav + Dữ liệu.
                return waveStream.Position - DataPosition;
            }
            set
            {
                lock (lockObject)
                {
                    // The Math.Min ensures that you will never position the stream beyond the end of the data chunk. 
                    value = Math.Min(value, DataChunkLength);
                    // BlockAlign is the minimum number of bytes into which audio data will fit. 
                    // It's calculated by multiplying the bit-depth of your audio data with the number of channels, and dividing the result by 8.
                    value -= (value % WaveFmtChunk.BlockAlign);
                    // DataPosition is added back because the stream is addressed from the start of
                    // the file. Example: with BlockAlign 4, a requested 1003 becomes 1000, and the
                    // stream moves to 1000 + DataPosition.
                    waveStream.Position = value + DataPosition;
                }
            }
        }
        private readonly object lockObject = new object();
        /// <summary>
        /// Hàm khởi tạo không tham số.
        /// </summary>
        public WAVFile()
        {
            IsFileValid = false;
        }
        /// <summary>
        /// Hàm khởi tạo có đối số.
        /// </summary>
        /// <param name="path">Đường dẫn đến file ghi âm</param>
        public WAVFile(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    Path = path;
                    waveStream = File.OpenRead(Path);
                    // Position and Read depend on DataPosition, DataChunkLength and WaveFmtChunk,
                    // so these must be set before either is used.
                    GetAudioProperty();
                }
                else if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    throw new InvalidAudioException("Path file is invalid");
                }
            }
            catch (InvalidAudioException invalidAudioFileEx)
            {
                IsFileValid = false;
                throw new InvalidAudioException(invalidAudioFileEx.Message);
            }
            catch (InvalidFormatHeaderAudioException invalidFormatHeaderAudioFileEx)
            {
                IsFileValid = false;
                throw new InvalidFormatHeaderAudioException(invalidFormatHeaderAudioFileEx.Message);
            }
            catch (Exception ex)
            {
                IsFileValid = false;
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Đọc các thông tin của file ghi âm wav.
        /// Các thuộc tính này được ghi trong phần header của file wav.
        /// </summary>
        protected override void GetAudioProperty()
        {
            var waveFileReader = new WaveFileReader();
            waveFileReader.Contruct(this);
        }
        /// <summary>
        /// Cắt file âm thanh wav
        /// </summary>
        /// <param name="ouputFilePath">Đường dẫn lưu file wav sau khi 
        /// đã cắt file đầu vào
        /// Chú ý rằng:
        ///     + Nếu không muốn lưu -> bỏ tham số này ra.
        /// </param>
        /// <param name="timeFromStart">Thời điểm tính từ đầu file bắt đầu cắt</param>
        /// <param name="timeFromEnd">Thời điểm tính từ cuối file cắt</param>
        /// <remarks>
        /// Điều kiện phải thỏa thuận để cắt thành công file wav là:
        ///     + Thời điểm bắt đầu phải nằm trong khoảng thời gian âm thanh của file gốc
        ///     + Thời điểm kết thúc phải không vượt quá thời gian âm thanh của file gốc
        ///     + Thời điểm kết thúc không được trùng với thời điểm bắt đầu.
        ///     + Thời điểm kết thúc phải lớn hơn thời điểm bắt đầu. 
        /// </remarks>
        /// <exception cref="InvalidTimeTrimmingAudioFileException">Thời điểm không phù hợp để cắt file</exception>
        public override void Trim(string ouputFilePath, TimeSpan timeFromStart, TimeSpan timeFromEnd)
        {
            try
            {
                if (Duration.TotalMilliseconds < timeFromStart.TotalMilliseconds)
                {
                    throw new InvalidTimeTrimmingAudioFileException("Start time of trimming file is invalid");
                }
                // timeFromEnd is an offset from the start of the file, as the byte computation
                // below shows, so it must lie within Duration.
                if (Duration.TotalMilliseconds < timeFromEnd.TotalMilliseconds)
                {
                    throw new InvalidTimeTrimmingAudioFileException("End time of trimming file is invalid");
                }
                // Equal times would give an empty output, so they are rejected before the ordering
                // check.
                if (timeFromEnd == timeFromStart)
                {
                    throw new InvalidTimeTrimmingAudioFileException("End time and start time of trimming file is invalid");
                }
                if (timeFromEnd < timeFromStart)
                {
                    throw new InvalidTimeTrimmingAudioFileException("End time must Greater than start time");
                }
                // With a null or empty output path the times are still validated, but nothing is
                // written and no error is raised.
                if (!string.IsNullOrEmpty(ouputFilePath))
                {
                    // The ".WAV" search is case-insensitive and matches anywhere in the path; only
                    // paths without it get ".wav" appended.
                    ouputFilePath = (ouputFilePath.ToUpper().Contains(".WAV")) ? ouputFilePath : ouputFilePath + ".wav";
                    using (WaveFileWriter writer = new WaveFileWriter(ouputFilePath, this))
                    {
                        Position = 0;
                        // Example: ByteRate 176400 gives 176.4 bytes per ms, so 1500 ms maps to
                        // byte 264600 of the data chunk.
                        double bytesPerMillisecond = WaveFmtChunk.ByteRate / 1000.0;

                        int startPos = (int)(timeFromStart.TotalMilliseconds * bytesPerMillisecond);
                        // Rounding down to a BlockAlign multiple keeps the cut on a frame
                        // boundary, so no sample is split between channels.
                        startPos -= (startPos % WaveFmtChunk.BlockAlign);

                        int endPos = (int)(timeFromEnd.TotalMilliseconds * bytesPerMillisecond);
                        endPos -= (endPos % WaveFmtChunk.BlockAlign);


                        int endBytes = endPos;

                        TrimWavFile(writer, startPos, endBytes);
                    }
                }
            }
            catch (Exception)
            {
                throw ;
            }
        }


        /// <summary>
        /// Copies bytes [startPos, endPos) of the data chunk to writer in chunks of 1024 frames.
        /// </summary>
        private void TrimWavFile(WaveFileWriter writer, int startPos, int endPos)
        {
            try
            {
                Position = startPos;

                // The buffer and bytesRemaining are both whole multiples of BlockAlign, so every
                // count passed to Read passes its whole-block check.
                byte[] readBuffer = new byte[1024 * WaveFmtChunk.BlockAlign];
                while (Position < endPos)
                {
                    int bytesRemaining = (int)(endPos - Position);
                    if (bytesRemaining > 0)
                    {
                        int bytesToRead = Math.Min(bytesRemaining, readBuffer.Length);
                        int bytesRead = Read(readBuffer, 0, bytesToRead);
                        if (bytesRead > 0)
                        {
                            writer.Write(readBuffer, 0, bytesRead);
                        }
                        else
                        {
                            // Read returns 0 at the end of the data chunk, so an endPos past the
                            // data ends the loop instead of spinning.
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            
        }
        /// <summary>
        /// Read file
        /// </summary>
        private int Read(byte[] array, int offset, int count)
        {
            try
            {
                // Callers must request whole frames; a partial frame would leave the stream
                // mid-sample.
                if (count % WaveFmtChunk.BlockAlign != 0)
                {
                    throw new Exception(
                        string.Format("Must read complete blocks: requested {0}, block align is {1}", 
                        count, 
                        WaveFmtChunk.BlockAlign));
                }
                lock (lockObject)
                {
                    // Clamping to DataChunkLength keeps reads out of any chunk that follows the
                    // audio data; at the end this makes count 0.
                    if (this.Position + count > DataChunkLength)
                    {
                        count = (int)(DataChunkLength - this.Position);
                    }
                    return waveStream.Read(array, offset, count);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Hàm thanh lý
        /// </summary>
        public override void Dispose()
        {
            if (waveStream != null)
            {
                waveStream.Dispose();
            }
        }
    }
}
