/*
 * Reads the unit's version strings from a 24-byte block: three 8-byte text fields for IPL, FPGA
 * and APL, in that order. Only the reading direction exists; Pack and Validate(string) throw
 * NotSupportedException. UnPack, also run by the byte-array constructor, rejects any other length
 * with InvalidDataException. It does not call Validate, which a caller can run afterwards to check
 * that all three strings are non-null.
 */
using System;
using System.IO;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Validation;
using InvalidDataException = WELVINIA.Framework.Domain.Exception.InvalidDataException;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIAVersionInfoSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;


        /// <summary>
        /// IPL version
        /// </summary>
        public string IPLVersion
        { get; set; }

        /// <summary>
        /// FPGA version
        /// </summary>
        public string FPGAVersion
        { get; set; }

        /// <summary>
        /// APL version
        /// </summary>
        public string APLVersion
        { get; set; }

        public WELVINIAVersionInfoSetting(byte[] byeOfPack)
        {
            // Construction throws InvalidDataException unless the array is exactly 24 bytes.
            UnPack(byeOfPack, 0);
        }

        public WELVINIAVersionInfoSetting()
        {
            Name = "";
        }

        public WELVINIAVersionInfoSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
        }

        public override byte[] Pack()
        {
            throw new NotSupportedException();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 24)
            {
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        ms.Write(byteOfPack, 0, byteOfPack.Length);
                        ms.Position = 0;

                        BinaryReader br = new BinaryReader(ms);

                        IPLVersion = ByteConverter.ConvertByteArrayToString(br.ReadBytes(8));

                        FPGAVersion = ByteConverter.ConvertByteArrayToString(br.ReadBytes(8));

                        APLVersion = ByteConverter.ConvertByteArrayToString(br.ReadBytes(8));
                    }
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                throw new InvalidDataException("");
            }
        }

        public override bool Validate()
        {
            // Any null field fails; empty strings pass.
            if (APLVersion == null || FPGAVersion == null || IPLVersion == null)
            {
                return false;
            }
            return true;
        }

        public override WELVINIA.Infrastructure.Validation.ValidationResult Validate(string message)
        {
            throw new NotSupportedException();
        }
    }
}
