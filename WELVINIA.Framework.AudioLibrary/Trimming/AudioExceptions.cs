using System;

namespace WELVINIA.Framework.AudioLibrary.Trimming
{
    /// <summary>
    /// The audio file cannot be opened.
    /// </summary>
    public class InvalidAudioException : Exception
    {
        /// <summary>
        /// These exceptions take only a message and no inner exception, so any cause has to be
        /// written into the message.
        /// </summary>
        public InvalidAudioException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The header of the audio file is not a valid header.
    /// </summary>
    public class InvalidFormatHeaderAudioException : Exception
    {
        /// <summary>
        /// WaveFileReader.Contruct throws this for a file shorter than 12 bytes or missing
        /// RIFF/WAVE IDs. It also throws it for a missing or short fmt chunk, a missing data chunk,
        /// or a zero block align or byte rate.
        /// </summary>
        public InvalidFormatHeaderAudioException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The times given for trimming a file do not fit the file.
    /// </summary>
    public class InvalidTimeTrimmingAudioFileException : Exception
    {
        public InvalidTimeTrimmingAudioFileException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The path of the audio file is empty or the file does not exist.
    /// </summary>
    public class InvalidPathFileAudioException : Exception
    {
        public InvalidPathFileAudioException(string message) : base(message)
        {
        }
    }
}
