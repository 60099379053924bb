/*
 * Converts a TCP port setting to and from a 2-byte block. Pack validates the port, converts it to
 * an unsigned 16-bit value and records the 2-byte length in sizeOfPackedData. UnPack, also called
 * by the byte-array constructor, accepts exactly two bytes, reads the port and then validates it.
 * Validate defers to IPValidation.IsValidPort and treats any non-zero result code as invalid. Pack
 * reports an invalid port with ArgumentException, while UnPack uses InvalidDataException with the
 * shared value-error message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WELVINIA.Framework.Domain.Exception;
using System.Linq;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Validation;
using InvalidDataException = WELVINIA.Framework.Domain.Exception.InvalidDataException;

namespace WELVINIA.Framework.Domain.Setting
{
    /// <summary>
    /// TCP設定
    /// </summary>
    public class DMRTCPSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;


        /// <summary>
        /// ポート番号
        /// </summary>
        public int Port
        {
            get;
            set;
        }


        /// <summary>
        /// WithConstructorbyeOfPackパラメータ 項目数がUnPackで更新
        /// Constructor with the parameter is byeOfPack please using UnPack for update
        /// </summary>
        public DMRTCPSetting(byte[] byeOfPack)
        {
            // A byte array of any length other than 2, or one whose port fails validation, makes
            // the constructor throw.
            UnPack(byeOfPack, 0);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DMRTCPSetting()
        {
            Name = "";
        }

        /// <summary>
        /// DMRTCPSetting の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="setting"></param>
        public DMRTCPSetting(WELVINIASettingBaseClass setting)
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

            // If IsValidPort lets through a value outside 0..65535, ushort.Parse throws
            // OverflowException here rather than writing a wrapped value.
            ushort port = ushort.Parse((Port).ToString());
            packData.AddRange(ByteConverter.ConvertUInt16ToByteArray(port));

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
            // The block holds nothing but the port, so exactly two bytes are required.
            if (byteOfPack.Length == 2)
            {
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        ms.Write(byteOfPack, 0, byteOfPack.Length);
                        ms.Position = 0;

                        BinaryReader br = new BinaryReader(ms);

                        Port = ByteConverter.ConvertByteArrayToUInt16(br.ReadBytes(2));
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
        /// 妥当性チェック
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            bool valid = true;

            // A result Code of 0 means the port passed; every other code fails validation.
            if (IPValidation.IsValidPort(Convert.ToInt32(Port)).Code != 0)
            {
                return false;
            }

            return valid;
        }

        public override WELVINIA.Infrastructure.Validation.ValidationResult Validate(string message)
        {
            throw new NotImplementedException();
        }
    }
}
