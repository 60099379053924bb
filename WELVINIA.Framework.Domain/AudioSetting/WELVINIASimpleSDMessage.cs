/*
 * SD message entry of a unit list whose shown ID comes from its list number; all three
 * constructors pass straight on to DMRSDMessage.
 */
using System;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    /// <summary>
    /// SD message of the PT330 (SD1, SD2).
    /// </summary>
    [Serializable]
    public class WELVINIASimpleSDMessage : DMRSDMessage
    {
        public WELVINIASimpleSDMessage()
        {
        }

        public WELVINIASimpleSDMessage(int id) : base(id)
        {
        }

        public WELVINIASimpleSDMessage(WELVINIAAudioFile src, int id) : base(src, id)
        {
        }

        public override string ID
        {
            // IDInNo 2 gives "SD2", with no zero padding.
            get { return string.Format("SD{0}", IDInNo); }
        }
    }
}
