/*
 * Converts a DNS setting between its properties and a fixed 33-byte block: one mode byte followed
 * by the primary and secondary server addresses, each as 16 bytes of text. Pack validates, writes
 * the mode, then writes each address as its dotted string, or as 16 zero bytes when the address is
 * null, and records the length in sizeOfPackedData. UnPack is also reached from the byte-array
 * constructor. It accepts only 33 bytes, reads the three fields in the same order, then validates.
 * Both directions throw InvalidDataException when the mode byte is anything other than 0 or 1.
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
    /// DNS設定
    /// </summary>
    public class DMRDNSSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;


        /// <summary>
        /// DHCPからアドレスを取得するかの設定
        /// </summary>
        public byte DNSMode
        {
            get;
            set;
        }

        /// <summary>
        /// Primary DNSサーバーアドレス
        /// </summary>
        public IPAddressBytes PrimaryAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Secondary DNSサーバーアドレス
        /// </summary>
        public IPAddressBytes SecondaryAddress
        {
            get;
            set;
        }


        /// <summary>
        /// ConstructorbyeOfPackOwithitems countis UnPack更新
        /// Constructor with the parameter is byeOfPack please using UnPack for update
        /// </summary>
        public DMRDNSSetting(byte[] byeOfPack)
        {
            // Runs UnPack during construction, so a block of the wrong length or with a bad mode
            // byte throws and no instance is returned.
            UnPack(byeOfPack, 0);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public DMRDNSSetting()
        {
            Name = "";
        }

        /// <summary>
        /// DMRDNSSetting の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="setting"></param>
        public DMRDNSSetting(WELVINIASettingBaseClass setting)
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
                throw new InvalidDataException("");
            }

            List<byte> packData = new List<byte>();

            packData.Add(DNSMode);
            if (PrimaryAddress != null)
            {
                // The address goes out as dotted text in a field of width 16, the same width
                // UnPack reads back.
                packData.AddRange(ByteConverter.ConvertStringToByteArray(PrimaryAddress.ToString(), 16));
            }
            else
            {
                // A null address becomes 16 zero bytes, so the second address still starts at the
                // offset UnPack expects.
                packData.AddRange(new byte[16]);
            }

            if (SecondaryAddress != null)
            {
                packData.AddRange(ByteConverter.ConvertStringToByteArray(SecondaryAddress.ToString(), 16));
            }
            else
            {
                packData.AddRange(new byte[16]);
            }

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
            // 33 = 1 mode byte + 16 + 16 address bytes; any other length is rejected before
            // anything is read.
            if (byteOfPack.Length == 33)
            {
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        ms.Write(byteOfPack, 0, byteOfPack.Length);
                        ms.Position = 0;

                        BinaryReader br = new BinaryReader(ms);
                        DNSMode = br.ReadByte();
                        // Each address is rebuilt from its 16-byte text; IPAddressBytes throws
                        // ArgumentException if the text is non-empty but does not split into four
                        // dot-separated parts.
                        PrimaryAddress = new IPAddressBytes(ByteConverter.ConvertByteArrayToString(br.ReadBytes(16)));
                        SecondaryAddress = new IPAddressBytes(ByteConverter.ConvertByteArrayToString(br.ReadBytes(16)));
                    }
                }
                catch
                {
                    throw ;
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

            // Only 0x00 and 0x01 pass; the two addresses are not checked here.
            if (DNSMode != 0x01 && DNSMode != 0x00)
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
