using System;
using System.IO;

namespace WELVINIA.Framework.AudioLibrary
{
    /// <summary>
    /// Creates the audio file object matching the extension of a file.
    /// </summary>
    public static class AudioFileFactory
    {
        /// <exception cref="FileNotFoundException">The file does not exist.</exception>
        /// <exception cref="NotImplementedException">Only wav files are supported.</exception>
        public static AudioFile CreateAudioFile(string path)
        {
            // This check comes first, so a missing file throws FileNotFoundException even when its
            // extension is not supported.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new FileNotFoundException("File not found", path);
            }

            // The extension compare ignores case, so "A.WAV" also becomes a WAVFile.
            if (string.Equals(System.IO.Path.GetExtension(path), ".wav", StringComparison.OrdinalIgnoreCase))
            {
                return new WAVFile(path);
            }

            // Any other extension, or none, ends here.
            throw new NotImplementedException("Only support is wav file");
        }
    }
}
