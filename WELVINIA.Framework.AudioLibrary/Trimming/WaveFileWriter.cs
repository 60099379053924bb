using System;
using System.IO;
using System.Text;
using WELVINIA.Framework.AudioLibrary.Trimming.Data;

namespace WELVINIA.Framework.AudioLibrary.Trimming
{
    /// <summary>
    /// Writes a PCM wav file with the format of another wav file.
    /// The sizes in the header are written when the writer is disposed.
    /// </summary>
    public class WaveFileWriter : IDisposable
    {
        /// <summary>
        /// 12 bytes of RIFF header, 24 of fmt chunk and 8 of data header; audio data starts at byte
        /// 44.
        /// </summary>
        private const int HeaderLength = 44;
        private FileStream outStream;
        private BinaryWriter writer;
        private long dataLength;

        /// <param name="path">Path of the file to write</param>
        /// <param name="format">The wav file whose format the new file takes</param>
        public WaveFileWriter(string path, WAVFile format)
        {
            WaveChunk fmt = format.WaveFmtChunk;
            // Null when the source chunk is a plain WaveChunk. BitsPerSample is then taken as
            // BlockAlign*8/Channels, so BlockAlign 4 with 2 channels gives 16.
            WaveFmtChunk fmtChunk = fmt as WaveFmtChunk;

            outStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
            writer = new BinaryWriter(outStream);

            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            // Placeholder; Dispose writes the real RIFF size here.
            writer.Write((uint)0);
            writer.Write(Encoding.ASCII.GetBytes("WAVE"));
            writer.Write(Encoding.ASCII.GetBytes("fmt "));
            writer.Write((uint)16);
            // Always written as PCM with a 16-byte fmt chunk, whatever the source format.
            writer.Write((ushort)AudioFormat.PCM);
            writer.Write((ushort)fmt.Channels);
            writer.Write(fmt.SampleRate);
            writer.Write(fmt.ByteRate);
            writer.Write((ushort)fmt.BlockAlign);
            writer.Write((ushort)(fmtChunk != null ? fmtChunk.BitsPerSample : fmt.BlockAlign * 8 / Math.Max(fmt.Channels, 1)));
            writer.Write(Encoding.ASCII.GetBytes("data"));
            // Placeholder at byte 40 for the data size, written in Dispose.
            writer.Write((uint)0);
        }

        /// <summary>
        /// Appends audio data.
        /// </summary>
        public void Write(byte[] data, int offset, int count)
        {
            writer.Write(data, offset, count);
            dataLength += count;
        }

        /// <summary>
        /// Writes the sizes into the header and closes the file.
        /// </summary>
        public void Dispose()
        {
            // Setting writer to null below makes a second Dispose do nothing.
            if (writer != null)
            {
                // The pad byte keeps the chunk word aligned. It counts in the RIFF size but not in
                // the data size.
                if (dataLength % 2 != 0)
                {
                    writer.Write((byte)0);
                }
                writer.Seek(4, SeekOrigin.Begin);
                // The RIFF size is the file length minus 8. Example: 1001 data bytes give
                // 36+1001+1 = 1038.
                writer.Write((uint)(HeaderLength - 8 + dataLength + (dataLength % 2)));
                writer.Seek(HeaderLength - 4, SeekOrigin.Begin);
                writer.Write((uint)dataLength);
                writer.Flush();
                writer.Dispose();
                outStream.Dispose();
                writer = null;
                outStream = null;
            }
        }
    }
}
