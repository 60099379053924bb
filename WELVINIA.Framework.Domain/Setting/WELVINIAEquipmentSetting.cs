/*
 * Models the unit's network settings and converts them to and from byte blocks. IPAddressBytes
 * keeps the four octets of an IPv4 address as strings, which may be empty or carry leading zeros,
 * and turns them into raw bytes or dotted text on demand. MACAddressBytes does the same for six
 * raw bytes. The upload class only packs: a DHCP byte, the raw IP address and mask, the gateway as
 * 16 bytes of text and a speed byte. The download class only unpacks, reading a 6-byte MAC
 * followed by those same fields, 32 bytes in all, and checks them with the upload class's rules.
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
    /// IPアドレスバイト
    /// </summary>
    public class IPAddressBytes
    {
        /// <summary>
        /// 1バイト目
        /// </summary>
        public string Byte1
        { get; set; }

        /// <summary>
        /// 2バイト目
        /// </summary>
        public string Byte2
        { get; set; }

        /// <summary>
        /// 3バイト目
        /// </summary>
        public string Byte3
        { get; set; }

        /// <summary>
        /// 4バイト目
        /// </summary>
        public string Byte4
        { get; set; }

        /// <summary>
        /// Each octet becomes its decimal text; for example 192, 168, 0, 1 become "192", "168",
        /// "0", "1".
        /// </summary>
        public IPAddressBytes(byte byte1, byte byte2, byte byte3, byte byte4)
        {
            Byte1 = byte1.ToString();

            Byte2 = byte2.ToString();

            Byte3 = byte3.ToString();

            Byte4 = byte4.ToString();
        }

        public IPAddressBytes(string ipString)
        {
            if (!string.IsNullOrEmpty(ipString))
            {
                string[] bytes = ipString.Split('.');

                if (bytes.Length != 4)
                {
                    throw new System.ArgumentException();
                }

                Byte1 = bytes[0];
                Byte2 = bytes[1];
                Byte3 = bytes[2];
                Byte4 = bytes[3];
            }
            else
            {
                Byte1 = "";
                Byte2 = "";
                Byte3 = "";
                Byte4 = "";
            }
        }

        /// <summary>
        /// Leaves the four parts null: ToString then returns "", while the Bytes getter and
        /// RemoveStartStrZero throw until the parts are set.
        /// </summary>
        public IPAddressBytes()
        {
        }


        /// <summary>
        /// IP Adress bytes
        /// </summary>
        public byte[] Bytes
        {
            set
            {
                // Exactly four bytes are required; each is stored as its decimal text.
                if (value.Length != 4)
                {
                    throw new System.ArgumentOutOfRangeException();
                }

                Byte1 = value[0].ToString();
                Byte2 = value[1].ToString();
                Byte3 = value[2].ToString();
                Byte4 = value[3].ToString();
            }

            get
            {
                // byte.Parse needs each part to be decimal text from 0 to 255: an empty part
                // throws FormatException and "256" throws OverflowException, while a leading zero
                // as in "010" still parses as 10.
                byte first = byte.Parse(Byte1);
                byte second = byte.Parse(Byte2);
                byte third = byte.Parse(Byte3);
                byte forth = byte.Parse(Byte4);

                return new byte[] { first, second, third, forth };
            }
        }


        /// <summary>
        /// TO string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The result is "" only when all four parts are empty; if just some are, the dots
            // remain, so Byte1 "192" with the rest empty gives "192...".
            if (string.IsNullOrEmpty(Byte1) && string.IsNullOrEmpty(Byte2) && string.IsNullOrEmpty(Byte3) && string.IsNullOrEmpty(Byte4))
            {
                return "";
            }
            else
                return string.Format("{0}.{1}.{2}.{3}", Byte1, Byte2, Byte3, Byte4);
        }

        /// <summary>
        /// Strips leading zeros from parts of up to three characters: "007" becomes "7", "010"
        /// becomes "10", "00" and "000" become "0", and "0" is left alone, so a zero part never
        /// turns empty. Every part must be non-null before this is called.
        /// </summary>
        public void RemoveStartStrZero()
        {
            if (Byte1.Length > 0)
            {
                if (Byte1.StartsWith("00") && Byte1.Length == 3)
                {
                    Byte1 = Byte1.Remove(0, 2);
                }
                else if (Byte1.StartsWith("0") && Byte1.Length > 1)
                {
                    Byte1 = Byte1.Remove(0, 1);
                }
            }

            if (Byte2.Length > 0)
            {
                if (Byte2.StartsWith("00") && Byte2.Length == 3)
                {
                    Byte2 = Byte2.Remove(0, 2);
                }
                else if (Byte2.StartsWith("0") && Byte2.Length > 1)
                {
                    Byte2 = Byte2.Remove(0, 1);
                }
            }

            if (Byte3.Length > 0)
            {
                if (Byte3.StartsWith("00") && Byte3.Length == 3)
                {
                    Byte3 = Byte3.Remove(0, 2);
                }
                else if (Byte3.StartsWith("0") && Byte3.Length > 1)
                {
                    Byte3 = Byte3.Remove(0, 1);
                }
            }

            if (Byte4.Length > 0)
            {
                if (Byte4.StartsWith("00") && Byte4.Length == 3)
                {
                    Byte4 = Byte4.Remove(0, 2);
                }
                else if (Byte4.StartsWith("0") && Byte4.Length > 1)
                {
                    Byte4 = Byte4.Remove(0, 1);
                }
            }
        }
    }

    /// <summary>
    /// MACアドレスバイト
    /// </summary>
    public class MACAddressBytes
    {
        /// <summary>
        /// 1バイト目
        /// </summary>
        public byte Byte1
        { get; set; }

        /// <summary>
        /// 2バイト目
        /// </summary>
        public byte Byte2
        { get; set; }

        /// <summary>
        /// 3バイト目
        /// </summary>
        public byte Byte3
        { get; set; }

        /// <summary>
        /// 4バイト目
        /// </summary>
        public byte Byte4
        { get; set; }

        /// <summary>
        /// 5バイト目
        /// </summary>
        public byte Byte5
        { get; set; }

        /// <summary>
        /// 6バイト目
        /// </summary>
        public byte Byte6
        { get; set; }


        /// <summary>
        /// MAC Address bytes
        /// </summary>
        public byte[] Bytes
        {
            set
            {
                // Exactly six bytes are required, in the same order the getter returns them.
                if (value.Length != 6)
                {
                    throw new System.ArgumentOutOfRangeException();
                }

                Byte1 = value[0];
                Byte2 = value[1];
                Byte3 = value[2];
                Byte4 = value[3];
                Byte5 = value[4];
                Byte6 = value[5];
            }

            get
            {
                return new byte[] { Byte1, Byte2, Byte3, Byte4, Byte5, Byte6 };
            }
        }


        /// <summary>
        /// ToString()メソッドのオーバーライド
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Each byte is written as two upper-case hex digits joined by colons; for example
            // 0x00,0x1A,0x2B,0x3C,0x4D,0x5E gives "00:1A:2B:3C:4D:5E".
            return string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", Byte1, Byte2, Byte3, Byte4, Byte5, Byte6);
        }
    }

    /// <summary>
    /// DMR機器設定アップロードデータ
    /// </summary>
    public class WELVINIAEquipmentUploadSetting : WELVINIASettingBaseClass
    {
        /// <summary>
        /// DHCP設定
        /// </summary>
        public byte DHCPSetting
        {
            get;
            set;
        }

        /// <summary>
        /// IPアドレス
        /// </summary>
        public IPAddressBytes IPAddress
        {
            get;
            set;
        }

        /// <summary>
        /// サブネットマスク
        /// </summary>
        public IPAddressBytes SubnetMask
        {
            get;
            set;
        }

        /// <summary>
        /// デフォルトゲートウェイ
        /// </summary>
        public IPAddressBytes DefaultGateway
        {
            get;
            set;
        }

        /// <summary>
        /// デフォルト通信速度
        /// </summary>
        public byte DefaultCommunicationSpeed
        {
            get;
            set;
        }

        /// <summary>
        /// ConstructorbyeOfPackOwith数はUnPack更新を使用する
        /// Constructor with the parameter is byeOfPack please using UnPack for update
        /// </summary>
        public WELVINIAEquipmentUploadSetting(byte[] byeOfPack)
        {
            UnPack(byeOfPack, 0);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public WELVINIAEquipmentUploadSetting()
        {
            Name = "";
        }


        /// <summary>
        /// Pack設定からバイトデータを作成する
        /// create byte data from the setting
        /// </summary>
        public override byte[] Pack()
        {
            //check validate before pack
            if (!Validate())
            {
                throw new InvalidDataException("");
            }

            List<byte> packData = new List<byte>();

            // Field order is DHCP byte, IP (4), mask (4), gateway (16), speed (1): 26 bytes, which
            // is the download block minus its leading 6-byte MAC.
            packData.Add(DHCPSetting);
            // The IP address and mask go out as four raw bytes each, so every part must parse as a
            // number; an empty or non-numeric part throws here even though Validate passed.
            packData.AddRange(IPAddress.Bytes);
            packData.AddRange(SubnetMask.Bytes);
            // Unlike the two fields before it, the gateway is sent as dotted text in a field of
            // width 16, the same 16 bytes the download UnPack reads as text.
            packData.AddRange(ByteConverter.ConvertStringToByteArray(DefaultGateway.ToString(), 16));
            packData.Add(DefaultCommunicationSpeed);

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
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Validate validateall
        /// </summary>
        public override bool Validate()
        {
            bool valid = true;
            // DHCPSetting must be 0 or 1 and DefaultCommunicationSpeed 0 to 4; the addresses are
            // not checked.
            if (DHCPSetting != 0x01 && DHCPSetting != 0x00)
            {
                valid = false;
            }

            if (DefaultCommunicationSpeed != 0x00 && DefaultCommunicationSpeed != 0x01 && DefaultCommunicationSpeed != 0x02 && DefaultCommunicationSpeed != 0x03 && DefaultCommunicationSpeed != 0x04)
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
    /// DMR機器設定ダウンロードデータ
    /// </summary>
    public class WELVINIAEquipmentDownloadSetting : WELVINIAEquipmentUploadSetting
    {
        private WELVINIASettingBaseClass setting;


        /// <summary>
        /// MACアドレス
        /// </summary>
        public MACAddressBytes MACAddress { get; set; }


        /// <summary>
        /// ConstructorbyeOfPackOwithitems count is UnPack update
        /// Constructor with the parameter is byeOfPack please using UnPack for update
        /// </summary>
        public WELVINIAEquipmentDownloadSetting(byte[] byeOfPack)
        {
            UnPack(byeOfPack, 0);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public WELVINIAEquipmentDownloadSetting()
        {
            Name = "";
        }

        /// <summary>   
        /// Initializes a new instance of the <see cref="WELVINIAEquipmentDownloadSetting"/> class.
        /// </summary>
        /// <param name="setting"></param>
        public WELVINIAEquipmentDownloadSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
        }


        /// <summary>
        /// Pack 設定からバイトデータを作成する
        /// create byte data from the setting
        /// </summary>
        public override byte[] Pack()
        {
            // Packing is not offered for this class; an upload instance packs the shared fields.
            throw new NotSupportedException();
        }

        /// <summary>
        /// UnPack バイトデータから設定を更新する
        /// Update the setting from pack data
        /// </summary>
        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // 32 = 6 MAC + 1 DHCP + 4 IP + 4 mask + 16 gateway text + 1 speed.
            if (byteOfPack.Length == 32)
            {
                try
                {
                    using (var ms = new MemoryStream())
                    {
                        ms.Write(byteOfPack, 0, byteOfPack.Length);
                        ms.Position = 0;

                        BinaryReader br = new BinaryReader(ms);

                        //create MACAddress data
                        MACAddress = new MACAddressBytes();
                        MACAddress.Bytes = br.ReadBytes(6);
                        //get DHCP data
                        DHCPSetting = br.ReadByte();
                        //create IP Address
                        IPAddress = new IPAddressBytes();
                        IPAddress.Bytes = br.ReadBytes(4);
                        //create Subnet Mask
                        SubnetMask = new IPAddressBytes();
                        SubnetMask.Bytes = br.ReadBytes(4);
                        //create Default gateway
                        string strDefGw = ByteConverter.ConvertByteArrayToString(br.ReadBytes(16));
                        // Empty gateway text leaves all four parts empty, and text that does not
                        // split into four parts throws ArgumentException.
                        DefaultGateway = new IPAddressBytes(strDefGw);
                        //get Default communication speed
                        DefaultCommunicationSpeed = br.ReadByte();
                    }
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                // The length is checked before any field is read, so a wrongly sized array never
                // leaves a half-filled object.
                throw new InvalidDataException("");
            }

            //check validate
            if (!Validate())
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
            // These are the same checks as the upload class, DHCP 0 or 1 and speed 0 to 4; the MAC
            // and addresses are not checked.
            if (!base.Validate())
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
