/*
 * Converts a unit address number to and from a single byte. Pack validates, writes the byte and
 * records a packed size of 1 in sizeOfPackedData. UnPack, which the byte-array constructor calls,
 * requires an array of exactly one byte. Validate accepts every value, so the only unpacking
 * failure is a wrong array length, reported as InvalidDataException. Pack throws ArgumentException
 * only if Validate fails.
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
    /// ユニット番号設定
    /// </summary>
    public class WELVINIAUnitAddressSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;


        /// <summary>
        /// ユニット番号
        /// </summary>
        public byte UnitAddressNo
        {
            get;
            set;
        }


        /// <summary>
        /// WithConstructorbyeOfPackパラメータ 項目数がUnPackで更新
        /// Constructor with the parameter is byeOfPack please using UnPack for update
        /// </summary>
        public WELVINIAUnitAddressSetting(byte[] byeOfPack)
        {
            // An array of any length other than one makes construction throw InvalidDataException.
            UnPack(byeOfPack,0);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public WELVINIAUnitAddressSetting()
        {
            Name = "";
        }

        /// <summary>
        /// WELVINIAUnitAddressSetting の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="setting"></param>
        public WELVINIAUnitAddressSetting(WELVINIASettingBaseClass setting)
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
                throw new ArgumentException();
            }

            List<byte> packData = new List<byte>();

            packData.Add(UnitAddressNo);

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
            // The number is the whole block, so only a one-byte array is accepted; an empty array
            // fails here.
            if (byteOfPack.Length == 1)
            {
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        ms.Write(byteOfPack, 0, byteOfPack.Length);
                        ms.Position = 0;

                        BinaryReader br = new BinaryReader(ms);
                        UnitAddressNo = br.ReadByte();
                    }
                }
                catch
                {
                    throw;
                }

                //value check
                if (!Validate())
                {
                    throw new InvalidDataException(CommandResources.WELVINIA_VALUE_ERROR);
                }
            }
            else
            {
                throw new InvalidDataException(CommandResources.WELVINIA_VALUE_ERROR);
            }
        }

        /// <summary>
        /// Accepts any byte from 0 to 255; no range is enforced on the address number.
        /// </summary>
        public override bool Validate()
        {
            bool valid = true;

            return valid;
        }

        public override WELVINIA.Infrastructure.Validation.ValidationResult Validate(string message)
        {
            throw new NotImplementedException();
        }
    }
}
