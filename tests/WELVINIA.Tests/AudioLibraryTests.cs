/*
 * Tests for reading and trimming WAV files. WriteWav builds a PCM RIFF/WAVE file with a known byte
 * pattern in a per-instance temp folder. Each fact opens that file through AudioFileFactory or
 * WAVFile, checks the properties read from the header, trims a time range into a new file and
 * compares the output bytes with the matching slice of the generated data. The constructor creates
 * the folder and Dispose deletes it recursively, so each xUnit test instance starts with an empty
 * folder of its own.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using WELVINIA.Framework.AudioLibrary;
using WELVINIA.Framework.AudioLibrary.Trimming;
using WELVINIA.Framework.AudioLibrary.Trimming.Data;
using Xunit;

public class AudioLibraryTests : IDisposable
{
    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens, so concurrent test instances get
    /// separate folders.
    /// </summary>
    private readonly string dir = Path.Combine(Path.GetTempPath(), "welvinia-al-" + Guid.NewGuid().ToString("N"));

    public AudioLibraryTests()
    {
        Directory.CreateDirectory(dir);
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    /// <summary>Writes a PCM wav file whose data bytes are (i % 251).</summary>
    internal static byte[] WriteWav(string path, int sampleRate, int channels, int bits, double seconds, bool withListChunk = false)
    {
        // Bytes per sample frame: 2 channels of 16 bits give 4, and mono 24-bit gives 3.
        int blockAlign = channels * bits / 8;
        // The frame count is truncated before it is multiplied, so the length is always a whole
        // number of frames: 44100 * 2.0 = 88200 frames * 4 = 352800 bytes.
        int dataLength = (int)(sampleRate * seconds) * blockAlign;
        // 251 shares no factor with block aligns of 2, 3 or 4, so a slice read at any shift below
        // 251 bytes differs from the expected one, and the byte comparisons catch offset errors.
        byte[] data = Enumerable.Range(0, dataLength).Select(i => (byte)(i % 251)).ToArray();
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            // The RIFF size counts everything after this field: "WAVE" (4), the fmt chunk with its
            // header (24), the optional LIST chunk (8 + 5 + 1 pad = 14), the data header (8) and
            // the data.
            w.Write(4 + 24 + (withListChunk ? 14 : 0) + 8 + dataLength);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            // A 16-byte fmt body is the plain PCM layout, and format tag 1 marks PCM.
            w.Write(16);
            w.Write((short)1);
            w.Write((short)channels);
            w.Write(sampleRate);
            w.Write(sampleRate * blockAlign);
            w.Write((short)blockAlign);
            w.Write((short)bits);
            if (withListChunk)
            {
                // a chunk the reader must skip, odd-sized with its pad byte
                w.Write(Encoding.ASCII.GetBytes("LIST"));
                // The declared size is 5, but 6 bytes follow, because chunks start on even
                // offsets; a reader that skips only 5 bytes loses its place in the file.
                w.Write(5);
                w.Write(new byte[6]);
            }
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(dataLength);
            w.Write(data);
        }
        return data;
    }

    [Fact]
    public void Job6_WavIsReadTrimmedAndWrittenWithTheRightLength()
    {
        string src = Path.Combine(dir, "chime.wav");
        byte[] data = WriteWav(src, 44100, 2, 16, 2.0, withListChunk: true);
        string outPath = Path.Combine(dir, "chime_cut");

        // The cast assumes the factory returns a WAVFile for a .wav path.
        using (var wav = (WAVFile)AudioFileFactory.CreateAudioFile(src))
        {
            Assert.Equal("chime.wav", wav.Name);
            Assert.Equal(2000, wav.Duration.TotalMilliseconds, 3);
            // Size is the whole file length, including the LIST chunk.
            Assert.Equal(new FileInfo(src).Length, wav.Size);
            Assert.Equal(AudioFormat.PCM, ((WaveFmtChunk)wav.WaveFmtChunk).AudioFormat);
            // The output path has no extension, and the cut file is opened as outPath + ".wav".
            wav.Trim(outPath, TimeSpan.FromMilliseconds(500), TimeSpan.FromMilliseconds(1500));
        }

        using (var cut = new WAVFile(outPath + ".wav"))
        {
            Assert.Equal(1000, cut.Duration.TotalMilliseconds, 3);
            Assert.Equal(44100, cut.WaveFmtChunk.SampleRate);
            Assert.Equal(2, cut.WaveFmtChunk.Channels);
            // One second of stereo 16-bit audio: 44100 frames * 4 bytes = 176400.
            Assert.Equal(176400, cut.DataChunkLength);
            // The cut file has the 44-byte header (12 RIFF + 24 fmt + 8 data) and no LIST chunk.
            Assert.Equal(44 + 176400, cut.Size);
        }
        byte[] written = File.ReadAllBytes(outPath + ".wav");
        // The RIFF size at offset 4 must be the file length minus the 8 bytes of "RIFF" and the
        // size field itself.
        Assert.Equal(written.Length - 8, BitConverter.ToInt32(written, 4));
        // A start of 500 ms is 22050 frames * 4 = 88200 bytes into the data.
        Assert.Equal(data.Skip(88200).Take(176400), written.Skip(44));
    }

    [Fact]
    public void Trim_OfTwentyFourBitAudioAndBadTimesAndBadFiles()
    {
        // 24-bit mono: block align 3 does not divide a 1024-byte buffer
        string src24 = Path.Combine(dir, "deep.wav");
        // 8000 frames * 3 bytes = 24000 data bytes.
        byte[] data = WriteWav(src24, 8000, 1, 24, 1.0);
        using (var wav = new WAVFile(src24))
        {
            // 750 ms is 6000 frames * 3 = 18000 bytes, which is the length checked below.
            wav.Trim(Path.Combine(dir, "deep_cut.wav"), TimeSpan.Zero, TimeSpan.FromMilliseconds(750));
            // Trim refuses a start after the end, and also an end past the 1000 ms length.
            Assert.Throws<InvalidTimeTrimmingAudioFileException>(() => wav.Trim(Path.Combine(dir, "x.wav"), TimeSpan.FromMilliseconds(600), TimeSpan.FromMilliseconds(300)));
            Assert.Throws<InvalidTimeTrimmingAudioFileException>(() => wav.Trim(Path.Combine(dir, "x.wav"), TimeSpan.Zero, TimeSpan.FromMilliseconds(1001)));
        }
        Assert.Equal(data.Take(18000), File.ReadAllBytes(Path.Combine(dir, "deep_cut.wav")).Skip(44));

        string notWav = Path.Combine(dir, "text.wav");
        File.WriteAllText(notWav, "this is not a RIFF/WAVE file");
        // A file without a RIFF/WAVE header fails in the constructor, before any trim.
        Assert.Throws<InvalidFormatHeaderAudioException>(() => new WAVFile(notWav));
        Assert.Throws<FileNotFoundException>(() => AudioFileFactory.CreateAudioFile(Path.Combine(dir, "missing.wav")));
    }
}
