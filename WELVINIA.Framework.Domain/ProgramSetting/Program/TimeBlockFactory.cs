using System;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    /// <summary>
    /// Factory to create TimeBlock based on kind.
    /// We use this to return specific time block when having kind.
    /// </summary>
    public class TimeBlockFactory
    {
        /// <summary>
        /// Create TimeBlock
        /// </summary>
        /// <param name="kind">Type of timeblock.</param>
        public static TimeBlockModel CreateTimeBlockModel(byte kind)
        {
            // Maps the stored kind byte to a model class. Kinds 2 to 10 all share one class.
            switch (kind)
            {
                case 1:
                    return new TimeBlockModelPlayAudioSource();
                case 0:
                    return new TimelineBlockModelControlExternalOutput();
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    return new TimeBlockModelControlOtherWELVINIA();
                case 11:
                    return new TimelineBlockModelVolumeControl();
            }

            // Any other kind gives null, so callers must check the result.
            return null;
        }
    }
}
