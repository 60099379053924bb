/*
 * Holds two volume settings. WELVINIAVolumeSetting packs and unpacks a single volume byte,
 * accepted from 0 to 50, and its setter routes through the base class's SetProperty.
 * WELVINIAVolumeDownloadSetting only unpacks: it reads a two-byte block of volume followed by
 * attenuation, accepted from 0 to 4, and its Pack throws NotSupportedException. In both classes
 * the byte-array constructor runs UnPack, which requires the exact block length and validates
 * after reading, throwing InvalidDataException on either failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WELVINIA.Framework.Domain.Exception;
using System.Linq;
using WELVINIA.Infrastructure.Validation;
using InvalidDataException = WELVINIA.Framework.Domain.Exception.InvalidDataException;

namespace WELVINIA.Framework.Domain.Setting
{
    /// <summary>
    /// DMR音量設定
    /// </summary>
    public class WELVINIAVolumeSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;

        private byte volumeLevel;

        /// <summary>
        /// 音声の音量
        /// </summary>
        public byte VolumeLevel
        {
            set
            {
                // UnPack also assigns through this setter, so reading a block passes through
                // SetProperty the same way as any other assignment.
                base.SetProperty(ref volumeLevel, value);
            }
            get { return volumeLevel; }
        }
       

        /// <summary>
        /// WithConstructorbyeOfPackパラメータ 項目数がUnPackで更新
        /// Constructor with the parameter is byeOfPack please using UnPack for update
        /// </summary>
        public WELVINIAVolumeSetting(byte[] byeOfPack)
        {
            // Throws InvalidDataException for an array that is not one byte long or that holds a
            // level above 50.
            UnPack(byeOfPack, 0);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public WELVINIAVolumeSetting()
        {
            Name = "";
        }

        /// <summary>
        /// WELVINIAVolumeSetting の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="setting"></param>
        public WELVINIAVolumeSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
        }


        /// <summary>
        /// Pack設定からバイトデータを作成する
        /// create byte data from the setting
        /// </summary>
        public override byte[] Pack()
        {
            //妥当性チェック
            if (!Validate())
            {
                // A level above 50 stops packing here, before anything is written.
                throw new InvalidDataException("");
            }

            List<byte> packData = new List<byte>();

            // The block is just the level byte, so sizeOfPackedData becomes 1.
            packData.Add(VolumeLevel);

            //update packed size
            sizeOfPackedData = packData.Count;

            return packData.ToArray();
        }

        /// <summary>
        /// UnPack バイトデータから設定を更新する
        /// Update the setting from pack data
        /// </summary>
        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // One byte only; an empty or longer array is rejected before reading.
            if (byteOfPack.Length == 1)
            {
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        ms.Write(byteOfPack, 0, byteOfPack.Length);
                        ms.Position = 0;

                        BinaryReader br = new BinaryReader(ms);
                        VolumeLevel = br.ReadByte();
                    }
                }
                catch
                {
                    throw;
                }

                //value check
                if (!Validate())
                {
                    // The byte is already stored by the time this check fails, so a level such as
                    // 60 stays on the object even though UnPack throws.
                    throw new InvalidDataException("");
                }
            }
            else
            {
                throw new InvalidDataException("");
            }
        }

        /// <summary>
        /// 妥当性チェック
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            bool valid = true;

            // The accepted range is 0 to 50 inclusive: 50 passes and 51 fails.
            if (VolumeLevel < 0 || VolumeLevel > 50)
            {
                valid = false;
            }

            return valid;
        }

        public override WELVINIA.Infrastructure.Validation.ValidationResult Validate(string message)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// DMR音量設定ダウンロード
    /// </summary>
    public class WELVINIAVolumeDownloadSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;


        /// <summary>
        /// 音声の音量
        /// </summary>
        public byte VolumeLevel { get; set; }

        /// <summary>
        /// 音声の音量サブ
        /// </summary>
        public byte VolumeAttenuation { get; set; }


        /// <summary>
        /// WithConstructorbyeOfPackパラメータ 項目数がUnPackで更新
        /// Constructor with the parameter is byeOfPack please using UnPack for update
        /// </summary>
        public WELVINIAVolumeDownloadSetting(byte[] byeOfPack)
        {
            // Needs a two-byte array holding the volume and then the attenuation.
            UnPack(byeOfPack, 0);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public WELVINIAVolumeDownloadSetting()
        {
            Name = "";
        }

        /// <summary>
        /// WELVINIAVolumeDownloadSetting の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="setting"></param>
        public WELVINIAVolumeDownloadSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
        }


        /// <summary>
        /// Pack設定からバイトデータを作成する
        /// create byte data from the setting
        /// </summary>
        public override byte[] Pack()
        {
            // Packing is not offered here; WELVINIAVolumeSetting packs a volume level.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// UnPack バイトデータから設定を更新する
        /// Update the setting from pack data
        /// </summary>
        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // Byte 0 is the volume level and byte 1 the attenuation; any other length throws
            // before reading.
            if (byteOfPack.Length == 2)
            {
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        ms.Write(byteOfPack, 0, byteOfPack.Length);
                        ms.Position = 0;

                        BinaryReader br = new BinaryReader(ms);
                        VolumeLevel = br.ReadByte();
                        VolumeAttenuation = br.ReadByte();
                    }
                }
                catch
                {
                    throw;
                }

                //value check
                if (!Validate())
                {
                    throw new InvalidDataException("");
                }
            }
            else
            {
                throw new InvalidDataException("");
            }
        }

        /// <summary>
        /// 妥当性チェック
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            bool valid = true;

            // Both bytes are checked and either one failing rejects the block: the level must be 0
            // to 50 and the attenuation 0 to 4, so level 30 with attenuation 5 fails.
            if (VolumeLevel < 0 || VolumeLevel > 50)
            {
                valid = false;
            }

            if (VolumeAttenuation < 0 || VolumeAttenuation > 4)
            {
                valid = false;
            }

            return valid;
        }

        public override WELVINIA.Infrastructure.Validation.ValidationResult Validate(string message)
        {
            throw new NotImplementedException();
        }
    }
}
