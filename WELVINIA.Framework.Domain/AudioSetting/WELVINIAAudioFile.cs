using System;
using WELVINIA.Framework.AudioLibrary;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    /// <summary>
    /// A wav file of the audio library with the properties read from its header.
    /// </summary>
    [Serializable]
    public class WELVINIAAudioFile : WELVINIAFolderItem
    {
        private double duration;
        private long size;
        private int sampleRate;
        private int bitRate;
        private int channel;
        private ValidationWavAudioFile.StatusFile isFileValid;
        /// <summary>
        /// Stays NotLoad until a caller sets another status.
        /// </summary>
        private StatusAudioFile statusAudioFile = StatusAudioFile.NotLoad;
        private int idInNo;

        public WELVINIAAudioFile()
        {
        }

        /// <summary>
        /// Copy of a file that has been copied into another folder.
        /// </summary>
        /// <param name="src">The file copied</param>
        /// <param name="targetFolder">The folder the file has been copied into</param>
        public WELVINIAAudioFile(WELVINIAAudioFile src, string targetFolder)
        {
            // Copies every header property, but keeps only the file name of src.Path. For example,
            // "C:\A\x.wav" copied to "D:\B" gives "D:\B\x.wav". IDInNo is not copied, so the copy
            // keeps 0.
            Name = src.Name;
            Path = System.IO.Path.Combine(targetFolder, System.IO.Path.GetFileName(src.Path));
            Duration = src.Duration;
            Size = src.Size;
            SampleRate = src.SampleRate;
            BitRate = src.BitRate;
            Channel = src.Channel;
            IsFileValid = src.IsFileValid;
            StatusAudioFile = src.StatusAudioFile;
        }

        /// <summary>
        /// Duration in milliseconds
        /// </summary>
        public virtual double Duration
        {
            // Virtual so that a playlist can compute its duration from its items instead of a
            // stored value.
            get { return duration; }
            set { SetProperty(ref duration, value, "Duration"); }
        }

        /// <summary>
        /// Size of the file in bytes
        /// </summary>
        public long Size
        {
            get { return size; }
            set { SetProperty(ref size, value, "Size"); }
        }

        public int SampleRate
        {
            get { return sampleRate; }
            set { SetProperty(ref sampleRate, value, "SampleRate"); }
        }

        /// <summary>
        /// Bit rate in kbps
        /// </summary>
        public int BitRate
        {
            get { return bitRate; }
            set { SetProperty(ref bitRate, value, "BitRate"); }
        }

        public int Channel
        {
            get { return channel; }
            set { SetProperty(ref channel, value, "Channel"); }
        }

        public ValidationWavAudioFile.StatusFile IsFileValid
        {
            get { return isFileValid; }
            set { SetProperty(ref isFileValid, value, "IsFileValid"); }
        }

        public StatusAudioFile StatusAudioFile
        {
            get { return statusAudioFile; }
            set { SetProperty(ref statusAudioFile, value, "StatusAudioFile"); }
        }

        /// <summary>
        /// Number of the item (1-based) in the list of the unit
        /// </summary>
        public int IDInNo
        {
            get { return idInNo; }
            set { SetProperty(ref idInNo, value, "IDInNo"); }
        }

        /// <summary>
        /// Reads the wav file at path into a new library item.
        /// </summary>
        public WELVINIAAudioFile CreateFileAudio(string path)
        {
            // The file is disposed in the finally block even when the cast throws. The cast throws
            // InvalidCastException if the factory returns anything other than a WAVFile. All
            // header values are read before disposal.
            AudioFile file = AudioFileFactory.CreateAudioFile(path);
            try
            {
                WAVFile wav = (WAVFile)file;
                // Without a fmt chunk, sample rate, bit rate and channels are 0, and
                // CheckValidFormat reports Corrupt.
                return new WELVINIAAudioFile
                {
                    Name = System.IO.Path.GetFileName(path),
                    Path = path,
                    Duration = file.Duration.TotalMilliseconds,
                    Size = file.Size,
                    SampleRate = wav.WaveFmtChunk != null ? wav.WaveFmtChunk.SampleRate : 0,
                    BitRate = wav.WaveFmtChunk != null ? wav.WaveFmtChunk.BitRate : 0,
                    Channel = wav.WaveFmtChunk != null ? wav.WaveFmtChunk.Channels : 0,
                    IsFileValid = ValidationWavAudioFile.CheckValidFormat(wav)
                };
            }
            finally
            {
                file.Dispose();
            }
        }
    }
}
