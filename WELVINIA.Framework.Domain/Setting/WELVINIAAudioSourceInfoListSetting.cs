/*
 * Receives a per-source status table and keeps it as raw bytes. Only the receiving direction
 * exists. UnPack accepts a block of exactly 255 or 2 bytes, copies it into SourceExistenceStatus
 * and then requires Validate to pass, while Pack throws.
 */
using System;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Validation;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIAAudioSourceInfoListSetting : WELVINIASettingBaseClass
    {
        WELVINIASettingBaseClass setting;
        public byte[] SourceExistenceStatus { get; set; }

        public WELVINIAAudioSourceInfoListSetting(byte[] byeOfPack)
        {
            UnPack(byeOfPack, 0);
        }

        public WELVINIAAudioSourceInfoListSetting()
        {
            Name = "";
        }
        public WELVINIAAudioSourceInfoListSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
        }

        public override byte[] Pack()
        {
            throw new System.NotSupportedException();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // Any other length raises InvalidDataException before anything is copied.
            if (byteOfPack.Length == 255 || byteOfPack.Length == 2)
            {
                // The array is allocated only when missing, so an existing array is reused.
                // BlockCopy throws ArgumentException if that array is shorter than the new block.
                if (SourceExistenceStatus == null)
                {
                    SourceExistenceStatus = new byte[byteOfPack.Length];
                }
                System.Buffer.BlockCopy(byteOfPack, 0, SourceExistenceStatus, 0, byteOfPack.Length);
            }
            else
            {
                throw new InvalidDataException("");
            }
            if (Validate() == false)
            {
                throw new InvalidDataException("");
            }
        }

        public override bool Validate()
        {
            bool ret = false;

            if (SourceExistenceStatus != null)
            {
                // ret starts as true only when the length is valid. With a wrong length the loop
                // below stops after the first byte, and false is returned.
                if (SourceExistenceStatus.Length == 255 || SourceExistenceStatus.Length == 2)
                {
                    ret = true;
                }
                // Every byte must be 0, 1 or 2, and the first other value makes the result false.
                // For example, { 0, 3 } fails at the second byte.
                foreach (var value in SourceExistenceStatus)
                {
                    switch (value)
                    {
                        case 0://NoneSource
                        case 2://FileNotFound
                        case 1://FormatDifferent;
                            break;
                        default:
                            ret = false;
                            break;
                    }
                    if (ret == false)
                    {
                        break;
                    }
                }
            }
            return ret;
        }

    }
}
