/*
 * Decodes one fixed 64-byte log record into a timestamp, three numeric codes and a trailing text
 * field. WELVINIALogDataSetting slices its buffer into 64-byte chunks and builds one of these from
 * each chunk through the byte-array constructor, which runs UnPack at once. Pack throws
 * NotSupportedException.
 */
using System;
using System.IO;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Utilities;
using InvalidDataException = WELVINIA.Framework.Domain.Exception.InvalidDataException;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIALogData : IBinaryPackable
    {
        public int ID { get; set; }

        public DateTime OccuredDateTime { get; set; }

        public byte LogDataKNo { get; set; }

        public byte LogDataDNo { get; set; }

        public Int16 LogDataFNo { get; set; }

        public string AdditionalInfor { get; set; }

        public byte[] AdditionalInfoInBytes { get; set; }

        public WELVINIALogData(byte[] byteOfPack)
        {
            this.UnPack(byteOfPack, 0);
        }

        public WELVINIALogData() { }

        public byte[] Pack()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Fields are read in this order: year as a little-endian Int16, then month, day, hour,
        /// minute and second as one byte each, the K byte, the D byte, the F Int16 and 53 bytes of
        /// text, giving 2+5+1+1+2+53 = 64. Any other length throws InvalidDataException, and
        /// dataSize is ignored.
        /// </summary>
        public void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 64)
            {
                try
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        stream.Write(byteOfPack, 0, byteOfPack.Length);
                        stream.Position = 0;
                        BinaryReader reader = new BinaryReader(stream);

                        // The DateTime constructor throws ArgumentOutOfRangeException when a field
                        // is out of range, for example a month byte of 0; the catch rethrows it
                        // unchanged.
                        this.OccuredDateTime = new DateTime(reader.ReadInt16(),
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()),
                                                     System.Convert.ToInt32(reader.ReadByte()));
                        this.LogDataKNo = reader.ReadByte();
                        this.LogDataDNo = reader.ReadByte();
                        this.LogDataFNo = reader.ReadInt16();
                        // Reading 53 bytes brings the total to exactly 64, so the whole record is
                        // consumed. The raw bytes are kept alongside the converted text.
                        this.AdditionalInfoInBytes = reader.ReadBytes(53);
                        this.AdditionalInfor = ByteConverter.ConvertByteArrayToString(this.AdditionalInfoInBytes);
                    }
                }

                catch 
                {
                    
                    throw;
                }
            }

            else
                throw new InvalidDataException("");
        }
    }
}
