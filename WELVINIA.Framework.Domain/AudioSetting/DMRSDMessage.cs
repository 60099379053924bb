using System;
using System.IO;
using WELVINIA.Infrastructure.Utilities;
using Converter = WELVINIA.Infrastructure.Converter;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    /// <summary>
    /// An SD message: a numbered slot of the unit's SD card holding one wav file.
    /// Packed as 19 bytes: name (16), duration in 0.1 s (2), format = channels (1).
    /// </summary>
    [Serializable]
    public class DMRSDMessage : WELVINIAAudioSource, IBinaryPackable
    {
        private string fileName;
        private int silentTime;
        private WELVINIAAudioFile targetSource;
        private bool isRegisterInPlaylist;
        private byte status;

        public DMRSDMessage()
        {
            StatusAudioFile = StatusAudioFile.None;
        }

        public DMRSDMessage(int id)
        {
            IDInNo = id;
            StatusAudioFile = StatusAudioFile.None;
        }

        /// <summary>
        /// SD message number id holding the library file src.
        /// </summary>
        public DMRSDMessage(WELVINIAAudioFile src, int id)
        {
            IDInNo = id;
            // The id is zero-padded to three digits, e.g. 7 gives a name ending in "007".
            Name = "SDﾒｯｾｰｼﾞ" + id.ToString("000");
            Frequency = 1;
            TargetSource = src;
            FileName = src.Name;
            Path = src.Path;
            Duration = src.Duration;
            Size = src.Size;
            SampleRate = src.SampleRate;
            BitRate = src.BitRate;
            Channel = src.Channel;
            IsFileValid = src.IsFileValid;
            StatusAudioFile = StatusAudioFile.None;
        }

        public override string ID
        {
            // Example: IDInNo 5 gives "MSG005"; ids above 999 produce more digits.
            get { return string.Format("MSG{0:d3}", IDInNo); }
        }

        /// <summary>
        /// Name of the wav file of the message
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { SetProperty(ref fileName, value, "FileName"); }
        }

        /// <summary>
        /// Silent time after the message (0.1 s)
        /// </summary>
        public int SilentTime
        {
            get { return silentTime; }
            set { SetProperty(ref silentTime, value, "SilentTime"); }
        }

        /// <summary>
        /// The library file of the message
        /// </summary>
        public WELVINIAAudioFile TargetSource
        {
            get { return targetSource; }
            set { SetProperty(ref targetSource, value, "TargetSource"); }
        }

        public bool IsRegisterInPlaylist
        {
            get { return isRegisterInPlaylist; }
            set { SetProperty(ref isRegisterInPlaylist, value, "IsRegisterInPlaylist"); }
        }

        /// <summary>
        /// Existence status of the file on the unit's SD card
        /// (WELVINIAAudioSourceInfoListSetting: 0 present, 1 other format, 2 no file)
        /// </summary>
        public byte Status
        {
            get { return status; }
            set { SetProperty(ref status, value, "Status"); }
        }

        public byte[] Pack()
        {
            byte[] data = new byte[19];
            byte[] nameBytes = Converter.ByteConverter.ConvertStringToByteArray(Name, 16);
            // The copy is capped at 16 bytes so the name can never overwrite the duration field.
            Buffer.BlockCopy(nameBytes, 0, data, 0, Math.Min(nameBytes.Length, 16));
            // Duration / 100 converts to the 0.1 s units of the packed field, and UnPack
            // multiplies by 100 again. Convert.ToUInt16 throws OverflowException above 65535
            // units.
            byte[] durationBytes = Converter.ByteConverter.ConvertUInt16ToByteArray(Convert.ToUInt16(Math.Ceiling(Duration / 100)));
            Buffer.BlockCopy(durationBytes, 0, data, 16, 2);
            // Convert.ToByte throws OverflowException when Channel exceeds 255.
            data[18] = Convert.ToByte(Channel);
            return data;
        }

        public void UnPack(byte[] byteOfPack, int dataSize)
        {
            // A fixed 19 bytes are read. A shorter array makes ReadByte throw
            // EndOfStreamException.
            using (MemoryStream memoryStream = new MemoryStream(byteOfPack))
            {
                BinaryReader reader = new BinaryReader(memoryStream);
                Name = Converter.ByteConverter.ConvertByteArrayToString(reader.ReadBytes(16));
                Duration = Converter.ByteConverter.ConvertByteArrayToUInt16(reader.ReadBytes(2)) * 100;
                Channel = reader.ReadByte();
            }
        }
    }
}
