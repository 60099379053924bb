using System;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    /// <summary>
    /// Several names share a value (2, 3, 4) and compare equal. For example, a status of 2 cannot
    /// tell Saved from Inexistence.
    /// </summary>
    [Serializable]
    public enum StatusAudioFile
    {
        None = 0,
        Registed = 1,
        Saved  =2,
        /// <summary>No file on the unit's SD card (existence status byte 2)</summary>
        Inexistence = 2,
        /// <summary>A file of the library not used by an SD message</summary>
        NotLoad = 3,
        ExistsInLibraryFolder = NotLoad,
        CAN_REGISTER = NotLoad,
        /// <summary>A file of the library used by an SD message</summary>
        Loaded = 4,
        ExistsInFixedMessage = Loaded,
        REGISTERING = Loaded,
        Registered = Loaded,
        NeedToBeAdded = 5,
        NeedToBeUpdated = 6,
        UpdatedToTheActual = 7,
        Normal = 8
    }
}
