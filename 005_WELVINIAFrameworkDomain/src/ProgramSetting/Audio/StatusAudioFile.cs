using System;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    [Serializable]
    public enum StatusAudioFile
    {
        None = 0,
        Registed = 1,
        Saved  =2
    }
}
