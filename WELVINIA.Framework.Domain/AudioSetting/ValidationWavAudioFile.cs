using WELVINIA.Framework.AudioLibrary;
using WELVINIA.Framework.AudioLibrary.Trimming.Data;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    /// <summary>
    /// Checks that a wav file has the format the unit plays:
    /// linear PCM, 44.1 kHz, 16 bit, mono or stereo.
    /// </summary>
    public static class ValidationWavAudioFile
    {
        /// <summary>
        /// Valid, valid, VALID and None share the value 0, so a passing check compares equal to any
        /// of them.
        /// </summary>
        public enum StatusFile
        {
            Valid = 0,
            valid = Valid,
            VALID = Valid,
            /// <summary>No problem found</summary>
            None = Valid,
            /// <summary>Not linear PCM 44.1 kHz 16 bit mono/stereo</summary>
            InvalidFormat,
            /// <summary>No audio data</summary>
            InvalidData,
            /// <summary>The header cannot be read or the data lies outside the file</summary>
            Corrupt,
            /// <summary>MP3 data in a wav file</summary>
            EncodeMP3,
            OTHERS
        }

        public static StatusFile CheckValidFormat(WAVFile file)
        {
            // Corrupt comes first, because none of the later checks can run without a readable
            // header and fmt chunk.
            if (file == null || !file.IsFileValid || file.WaveFmtChunk == null)
            {
                return StatusFile.Corrupt;
            }

            WaveFmtChunk fmt = file.WaveFmtChunk as WaveFmtChunk;
            // MP3 is tested before the PCM rule, so an MP3-coded wav reports EncodeMP3 rather than
            // InvalidFormat.
            if (fmt != null && fmt.AudioFormat == AudioFormat.MP3)
            {
                return StatusFile.EncodeMP3;
            }

            if (fmt == null || fmt.AudioFormat != AudioFormat.PCM || fmt.SampleRate != 44100 || fmt.BitsPerSample != 16
                || fmt.Channels < 1 || fmt.Channels > 2)
            {
                return StatusFile.InvalidFormat;
            }

            // The format can pass while the file holds no samples. An empty or missing data chunk
            // gives InvalidData.
            if (file.DataChunkLength <= 0)
            {
                return StatusFile.InvalidData;
            }

            return StatusFile.Valid;
        }
    }
}
