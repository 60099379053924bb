/*
 * Parses the RIFF/WAVE header of a wav file into the WAVFile passed in. It checks the 12-byte RIFF
 * header, then walks the chunks up to the data chunk, keeping the fmt chunk it meets on the way.
 * From the data chunk's offset and size and the fmt byte rate it sets where the samples start, how
 * many bytes they take and the playing time. Header faults throw
 * InvalidFormatHeaderAudioException, while a data chunk that runs past the end of the file only
 * leaves IsFileValid false.
 */
using System;
using System.IO;
using System.Text;
using WELVINIA.Framework.AudioLibrary.Trimming.Data;

namespace WELVINIA.Framework.AudioLibrary.Trimming
{
    /// <summary>
    /// Reads the RIFF/WAVE header of a wav file.
    /// </summary>
    public class WaveFileReader
    {
        public WaveFileReader()
        {
        }

        /// <summary>
        /// Reads the header of the file at wavFile.Path and fills the chunks,
        /// the position and length of the audio data, the name, size and duration.
        /// </summary>
        /// <exception cref="InvalidFormatHeaderAudioException">The file is not a RIFF/WAVE file
        /// or has no fmt or data chunk.</exception>
        public void Contruct(WAVFile wavFile)
        {
            // The file is opened read-only with FileShare.ReadWrite, so a file that another handle
            // has open for writing can still be read; both stream and reader close even when a
            // check below throws.
            using (FileStream stream = new FileStream(wavFile.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (BinaryReader reader = new BinaryReader(stream))
            {
                // Name and Size are set before any check, so they stay filled on wavFile even when
                // the header is rejected.
                wavFile.Name = System.IO.Path.GetFileName(wavFile.Path);
                wavFile.Size = stream.Length;

                // Twelve bytes hold the RIFF ID, the RIFF size and the WAVE ID.
                if (stream.Length < 12)
                {
                    throw new InvalidFormatHeaderAudioException("File is too short for a wav header");
                }

                string riffID = ReadID(reader);
                // The size field is unsigned, so it is read into a long to keep values above the
                // int range positive.
                long riffSize = reader.ReadUInt32();
                string waveID = ReadID(reader);
                if (riffID != "RIFF" || waveID != "WAVE")
                {
                    throw new InvalidFormatHeaderAudioException("File is not a RIFF/WAVE file");
                }
                wavFile.WaveRiffChunk = new WaveChunk { ChunkID = riffID, ChunkSize = riffSize };

                WaveFmtChunk fmtChunk = null;
                WaveChunk dataChunk = null;
                // Each chunk header is 8 bytes (ID and size), so the walk stops when fewer bytes
                // remain. It also stops at the data chunk, so an fmt chunk placed after data is
                // never read and the file is rejected below.
                while (dataChunk == null && stream.Length - stream.Position >= 8)
                {
                    string chunkID = ReadID(reader);
                    long chunkSize = reader.ReadUInt32();
                    // Start of the chunk body: it is the base for skipping the chunk and, for the
                    // data chunk, the offset of the first sample byte.
                    long chunkStart = stream.Position;

                    if (chunkID == "fmt ")
                    {
                        // Sixteen bytes cover the six fields read below; extra bytes of a longer
                        // fmt chunk are passed over by the position step.
                        if (chunkSize < 16)
                        {
                            throw new InvalidFormatHeaderAudioException("fmt chunk is too short");
                        }
                        fmtChunk = new WaveFmtChunk
                        {
                            ChunkID = chunkID,
                            ChunkSize = chunkSize,
                            AudioFormat = (AudioFormat)reader.ReadUInt16(),
                            Channels = reader.ReadUInt16(),
                            SampleRate = reader.ReadInt32(),
                            ByteRate = reader.ReadInt32(),
                            BlockAlign = reader.ReadUInt16(),
                            BitsPerSample = reader.ReadUInt16()
                        };
                    }
                    else if (chunkID == "data")
                    {
                        dataChunk = new WaveChunk { ChunkID = chunkID, ChunkSize = chunkSize };
                        wavFile.DataPosition = chunkStart;
                        wavFile.DataChunkLength = chunkSize;
                        // Leaving before the alignment step keeps the stream on the first sample
                        // byte.
                        break;
                    }

                    // chunks are word aligned
                    stream.Position = chunkStart + chunkSize + (chunkSize % 2);
                }

                if (fmtChunk == null || dataChunk == null)
                {
                    throw new InvalidFormatHeaderAudioException("File has no fmt or data chunk");
                }
                // ByteRate is the divisor of the duration below and is read as a signed value, so
                // both zero and negative values are refused.
                if (fmtChunk.BlockAlign <= 0 || fmtChunk.ByteRate <= 0)
                {
                    throw new InvalidFormatHeaderAudioException("fmt chunk is invalid");
                }

                wavFile.WaveFmtChunk = fmtChunk;
                wavFile.WaveDataChunk = dataChunk;
                // For example, 44,100 Hz stereo 16-bit audio has a ByteRate of 176,400, so a
                // 1,764,000-byte data chunk gives 10,000 ms.
                wavFile.Duration = TimeSpan.FromMilliseconds(wavFile.DataChunkLength * 1000.0 / fmtChunk.ByteRate);
                // the data chunk must lie inside the file
                wavFile.IsFileValid = wavFile.DataPosition + wavFile.DataChunkLength <= stream.Length;
            }
        }

        private static string ReadID(BinaryReader reader)
        {
            // Near the end of the file ReadBytes can return fewer than four bytes, and the shorter
            // string then fails every ID comparison.
            return Encoding.ASCII.GetString(reader.ReadBytes(4));
        }
    }
}
