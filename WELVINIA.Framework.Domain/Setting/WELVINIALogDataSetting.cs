/*
 * Parses a log download laid out as a 6-byte timestamp header, a run of 64-byte log records, and a
 * 4-byte trailer whose last two bytes are a device ID. Both UnPack and UnPackFileData follow the
 * same steps. They check the length, compare the trailing ID with the ID of the device created by
 * DeviceFactory, and verify the checksum. Then they read the header into OccuredDateTime and
 * refill LogDatas with one WELVINIALogData per record. The byte-array constructor runs UnPack, so
 * building one from a bad buffer throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Validation;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIALogDataSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;

        public DateTime OccuredDateTime { get; set; }

        public List<WELVINIALogData> LogDatas { get; set; }

        public WELVINIALogDataSetting(byte[] byeOfPack)
        {
            this.UnPack(byeOfPack, 0);
        }

        public WELVINIALogDataSetting()
        {
            this.Name = "";
        }
        public WELVINIALogDataSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
        }

        public override byte[] Pack()
        {
            throw new NotSupportedException();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // The payload length leaves out the 6-byte header and the 4-byte trailer. For example,
            // a 138-byte buffer gives 138-6-4 = 128, which is 2 records. A payload that is zero,
            // negative or not a multiple of 64 throws ArgumentException before any state changes.
            int dataDealDATALOGLength = byteOfPack.Length - 6 - 4;
            if (dataDealDATALOGLength > 0 && dataDealDATALOGLength % 64 == 0)
            {
                try
                {
                    Int16 currDeviceTempID = DeviceFactory.CreateDevice().ID;
                    // Past the length check the buffer holds at least 74 bytes, so both indexes
                    // are in range. The last two bytes are converted to the ID that must match the
                    // current device.
                    Int16 deviceTempIDFromConfigFile = ByteConverter.ConvertByteArrayToInt16(new byte[2] 
                                                                                             {
                                                                                               byteOfPack[byteOfPack.Length - 2],
                                                                                               byteOfPack[byteOfPack.Length - 1]
                                                                                             });
                    // A buffer from another device type throws InvalidUnitTypeException before the
                    // checksum is checked or any field is set.
                    if (currDeviceTempID != deviceTempIDFromConfigFile)
                    {
                        throw new InvalidUnitTypeException("");
                    }
                    byte[] data = null;
                    if (byteOfPack.Length % 2 != 0)
                        data = CheckSumGenerator.NormalizeDataWithChecksum(byteOfPack,byteOfPack.Length-4);
                    else
                        data = byteOfPack;

                    if (CheckSumGenerator.CheckCheckSum(data))
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            // The reader runs over the original buffer, not the value held in
                            // data, so offsets follow the received layout: header at 0 to 5 and
                            // records from 6 on.
                            stream.Write(byteOfPack, 0, byteOfPack.Length);
                            stream.Position = 0;
                            BinaryReader reader = new BinaryReader(stream);

                            // The first header byte is a year offset added to 2000; the next five
                            // bytes are month, day, hour, minute and second.
                            this.OccuredDateTime = new DateTime(
                                                     System.Convert.ToInt32(reader.ReadByte()) + 2000,
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()));
                            // The existing list is cleared in place instead of replaced, so code
                            // that holds a reference to it sees the new records. An ID or checksum
                            // failure throws before this point and leaves the old records
                            // untouched.
                            if (this.LogDatas == null)
                            {
                                this.LogDatas = new List<WELVINIALogData>();
                            }
                            else
                            {
                                this.LogDatas.Clear();
                            }
                            // Record chunks are read one after another; the 4-byte trailer is
                            // never read by this reader.
                            int logDataCount = dataDealDATALOGLength / 64;
                            for (int i = 0; i < logDataCount; i++)
                            {
                                WELVINIALogData newLogData = new WELVINIALogData(reader.ReadBytes(64));
                                // IDs are 1-based positions within this buffer; for example, the
                                // third chunk gets ID 3.
                                newLogData.ID = i + 1;
                                this.LogDatas.Add(newLogData);
                            }
                        }
                    }
                    else
                        throw new InvalidChecksumException("");

                }
                catch 
                {
                    throw;
                }
            }
            else
                throw new ArgumentException();  
        }

        /// <summary>
        /// Parses the same layout as UnPack but differs in two ways. An ID mismatch throws
        /// ArgumentException instead of InvalidUnitTypeException, and each record keeps the default
        /// ID of 0 because no numbering is assigned. dataSize is ignored here as well.
        /// </summary>
        public void UnPackFileData(byte[] byteOfPack, int dataSize)
        {
            int dataDealDATALOGLength = byteOfPack.Length - 6 - 4;
            if (dataDealDATALOGLength > 0 && dataDealDATALOGLength % 64 == 0)
            {
                try
                {
                    Int16 currDeviceTempID = DeviceFactory.CreateDevice().ID;
                    Int16 deviceTempIDFromConfigFile = ByteConverter.ConvertByteArrayToInt16(new byte[2]
                                                                                             {
                                                                                               byteOfPack[byteOfPack.Length - 2],
                                                                                               byteOfPack[byteOfPack.Length - 1]
                                                                                             });
                    if (currDeviceTempID != deviceTempIDFromConfigFile)
                    {
                        throw new ArgumentException();
                    }
                    byte[] data = null;
                    if (byteOfPack.Length % 2 != 0)
                        data = CheckSumGenerator.NormalizeDataWithChecksum(byteOfPack, byteOfPack.Length - 4);
                    else
                        data = byteOfPack;
                    if (CheckSumGenerator.CheckCheckSum(data))
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            stream.Write(byteOfPack, 0, byteOfPack.Length);
                            stream.Position = 0;
                            BinaryReader reader = new BinaryReader(stream);

                            this.OccuredDateTime = new DateTime(
                                                     System.Convert.ToInt32(reader.ReadByte()) + 2000,
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()));
                            if (this.LogDatas == null)
                            {
                                this.LogDatas = new List<WELVINIALogData>();
                            }
                            else
                            {
                                this.LogDatas.Clear();
                            }
                            int logDataCount = dataDealDATALOGLength / 64;
                            for (int i = 0; i < logDataCount; i++)
                            {
                                // Each 64-byte slice becomes one record, which throws if its
                                // timestamp bytes are invalid; records added before that stay in
                                // the list.
                                this.LogDatas.Add(new WELVINIALogData(reader.ReadBytes(64)));
                            }
                        }
                    }
                    else
                        throw new InvalidChecksumException("");
                }
                catch
                {
                    throw;
                }
            }
            else
                throw new ArgumentException();
        }

        public override bool Validate()
        {
            throw new NotImplementedException();
        }

        public override ValidationResult Validate (string message)
        {
            throw new NotImplementedException();
        }
    }
}
