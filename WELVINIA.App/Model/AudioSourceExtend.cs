/*
 * Pairs an AudioSource with a flag telling whether one is present; both are plain settable
 * properties.
 */
using WELVINIA.Framework.Domain.ProgramSetting.Program;

namespace WELVINIA.App.Model
{
    public class AudioSourceExtend
    {
        public AudioSource AudioSource { get; set; }
        public bool IsHasAudioSource { get; set; }

        public AudioSourceExtend()
        {
            
        }
    }
}
