namespace WELVINIA.Framework.AudioLibrary.Trimming.Data
{
    /// <summary>
    /// Encoding of the audio data (wFormatTag of the fmt chunk).
    /// </summary>
    public enum AudioFormat
    {
        Unknown = 0,
        PCM = 1,
        ADPCM = 2,
        IEEEFloat = 3,
        ALaw = 6,
        MuLaw = 7,
        MP3 = 0x55,
        /// <summary>
        /// With Extensible the real encoding sits in the fmt extension, which WaveFileReader skips
        /// without reading.
        /// </summary>
        Extensible = 0xFFFE
    }

    /// <summary>
    /// A chunk of the header of a wav file (RIFF, fmt or data).
    /// The format values are filled for the fmt chunk.
    /// </summary>
    public class WaveChunk
    {
        /// <summary>Four character ID of the chunk</summary>
        public string ChunkID { get; set; }
        /// <summary>Size of the chunk (without ID and size fields)</summary>
        public long ChunkSize { get; set; }
        /// <summary>Number of channels</summary>
        public int Channels { get; set; }
        /// <summary>Samples per second</summary>
        public int SampleRate { get; set; }
        /// <summary>Bytes per second</summary>
        public int ByteRate { get; set; }
        /// <summary>Bytes of one sample frame of all channels</summary>
        public int BlockAlign { get; set; }
        /// <summary>Bit rate in kbps</summary>
        public int BitRate
        {
            // Integer division truncates: a ByteRate of 176400 gives 1411 kbps.
            get { return ByteRate * 8 / 1000; }
        }
    }

    /// <summary>
    /// The fmt chunk of a wav file.
    /// </summary>
    public class WaveFmtChunk : WaveChunk
    {
        /// <summary>
        /// Cast from the raw fmt field, so a tag not named in AudioFormat keeps its number.
        /// </summary>
        public AudioFormat AudioFormat { get; set; }
        public int BitsPerSample { get; set; }
    }
}
