/*
 * Reads a 32-bit seed value from a four-byte array sent by the device. The class only decodes, so
 * Pack and both Validate overloads throw NotSupportedException.
 */
using System;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Converter;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIASeedSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;
        public Int32 Seed { get; set; }

        public WELVINIASeedSetting()
        {
        
        }

        /// <summary>
        /// Decoding runs during construction, so an array of the wrong length fails here.
        /// </summary>
        public WELVINIASeedSetting(byte[] bytes):base()
        {
            UnPack(bytes, 0);
        }

        public WELVINIASeedSetting(WELVINIASettingBaseClass setting):base()
        {
            this.setting = setting;
        }

        public override byte[] Pack()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// dataSize is ignored and exactly four bytes are required. Any other length throws the
        /// domain InvalidDataException with an empty message, and the byte order of the value is
        /// whatever ByteConverter uses.
        /// </summary>
        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 4)
            {
                this.Seed = ByteConverter.ConvertByteArrayToInt32(byteOfPack);
            }
            else
            {
                throw new InvalidDataException("");
            }
        }

        public override bool Validate()
        {
            throw new NotSupportedException();
        }

        public override ValidationResult Validate(string message)
        {
            throw new NotSupportedException();
        }
    }
}
