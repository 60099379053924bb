/*
 * Reads an eight-byte value from the device into FreeSpace. The class only decodes, so Pack and
 * both Validate overloads throw NotSupportedException.
 */
using System;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Infrastructure.Converter;

namespace WELVINIA.Framework.Domain.Setting
{
    [Serializable]
    public class DMRSDCardCapacitySetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;

        public long FreeSpace { get; set; }

        /// <summary>
        /// Decoding runs during construction, so an array of the wrong length makes the constructor
        /// throw ArgumentException.
        /// </summary>
        public DMRSDCardCapacitySetting(byte[] byeOfPack)
        {
            UnPack(byeOfPack, 0);

        }

        public DMRSDCardCapacitySetting()
        {
            Name = "";
        }

        public DMRSDCardCapacitySetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
        }

        public override byte[] Pack()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only the array length is checked and dataSize is ignored. For example, 8 bytes become
        /// FreeSpace, while 7 or 9 bytes throw ArgumentException. The byte order of the 64-bit
        /// value is whatever ByteConverter uses.
        /// </summary>
        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 8)
            {
                FreeSpace = ByteConverter.ConvertByteArrayToInt64(byteOfPack);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public override bool Validate()
        {
            throw new NotSupportedException();
        }

        public override Infrastructure.Validation.ValidationResult Validate(string message)
        {
            throw new NotSupportedException();
        }
    }
}
