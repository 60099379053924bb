/*
 * Converts an NTP setting, a server address string and a port, to and from a 258-byte block: 256
 * bytes of address text followed by a 2-byte port. Pack first calls Validate, which only requires
 * a non-null address. It then writes both fields and stores the block length in sizeOfPackedData.
 * UnPack, which the byte-array constructor calls, accepts exactly 258 bytes and reads the fields
 * in the same order. It validates afterwards and throws InvalidDataException with the shared
 * value-error message on any failure.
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
    /// NTP設定
    /// </summary>
    public class DMRNTPSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;


        /// <summary>
        /// NTPサーバーアドレス
        /// </summary>
        public string NTPServerAddress
        {
            get;
            set;
        }

        /// <summary>
        /// ポート番号
        /// </summary>
        public int Port
        {
            get;
            set;
        }


        /// <summary>
        /// ConstructorbyeOfPackOwithitems count is UnPack update
        /// Constructor with the parameter is byeOfPack please using UnPack for update
        /// </summary>
        public DMRNTPSetting(byte[] byeOfPack)
        {
            // Construction from bytes throws InvalidDataException if the array is not 258 bytes
            // long.
            UnPack(byeOfPack, 0);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DMRNTPSetting()
        {
            Name = "";
        }

        /// <summary>   
        /// DMRNTPSetting の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="setting"></param>
        public DMRNTPSetting(WELVINIASettingBaseClass setting)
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
                throw new InvalidDataException(CommandResources.WELVINIA_VALUE_ERROR);
            }

            List<byte> packData = new List<byte>();

            packData.AddRange(ByteConverter.ConvertStringToByteArray(NTPServerAddress, 256));
            // Validate does not look at the port, so ushort.Parse is the only range check: any
            // Port outside 0..65535, such as 70000 or -1, throws OverflowException here.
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
            // 258 = 256 address bytes + 2 port bytes.
            if (byteOfPack.Length == 258)
            {
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        ms.Write(byteOfPack, 0, byteOfPack.Length);
                        ms.Position = 0;

                        BinaryReader br = new BinaryReader(ms);
                        NTPServerAddress = ByteConverter.ConvertByteArrayToString(br.ReadBytes(256));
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

            // Only null is rejected; an empty address passes and is packed as an empty 256-byte
            // field.
            if (null == NTPServerAddress)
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
