using System;

namespace WELVINIA.Framework.AudioLibrary
{
    /// <summary>
    /// Base of the audio files the library can read, play and trim.
    /// </summary>
    public abstract class AudioFile : IDisposable
    {
        /// <summary>
        /// File name (with extension)
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Full path of the file
        /// </summary>
        public string Path { get; set; }
        /// <summary>
        /// Playing time of the audio data
        /// </summary>
        public TimeSpan Duration { get; set; }
        /// <summary>
        /// Size of the file in bytes
        /// </summary>
        public long Size { get; set; }
        /// <summary>
        /// True when the header of the file could be read
        /// </summary>
        public bool IsFileValid { get; set; }
        /// <summary>
        /// Silent time (seconds) played after the file
        /// </summary>
        public float SlientTime { get; set; }

        /// <summary>
        /// Reads the properties of the file from its header.
        /// </summary>
        protected abstract void GetAudioProperty();

        /// <summary>
        /// Writes the part of the file between two times to another file.
        /// </summary>
        public abstract void Trim(string ouputFilePath, TimeSpan timeFromStart, TimeSpan timeFromEnd);

        /// <summary>
        /// Does nothing in the base class, so Dispose can be called on any AudioFile. A subclass
        /// that holds streams or buffers has to override it to release them.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
