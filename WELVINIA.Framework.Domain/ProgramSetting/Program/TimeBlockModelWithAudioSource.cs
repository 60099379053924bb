/*
 * Base for program blocks that play an audio source: it adds only the AudioSource property, whose
 * setter raises a change notification, and leaves Pack and UnPack to subclasses.
 */
using System;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    /// <summary>
    /// Block that plays an audio source.
    /// </summary>
    [Serializable]
    public abstract class TimeBlockModelWithAudioSource : TimeBlockModel
    {
        private AudioSource audioSource;

        protected TimeBlockModelWithAudioSource()
        {
        }

        /// <summary>
        /// Hands the event-registration flag on to TimeBlockModel.
        /// </summary>
        protected TimeBlockModelWithAudioSource(bool isRegisterEvent)
            : base(isRegisterEvent)
        {
        }

        public AudioSource AudioSource
        {
            get { return audioSource; }
            set { SetProperty(ref audioSource, value); }
        }
    }
}
