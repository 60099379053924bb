/*
 * Models one external control input as an 18-byte record: a source-kind byte, a source-ID byte and
 * a 16-byte name. Pack writes that record. UnPack reads it back and turns the kind byte into an
 * audio source object through AudioSourceFactory. Duration and AudioSourceName are display fields
 * that the record does not carry, and both constructors reset them to empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVINIA.Infrastructure.Validation;
using System.IO;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Framework.Domain.ProgramSetting.Program;


namespace WELVINIA.Framework.Domain.Setting
{
    public class ExternalControlInput : WELVINIASettingBaseClass
    {

        private AudioSource playBackAudioSource;
        public AudioSource PlayBackAudioSource
        {
            set
            {
                SetProperty(ref playBackAudioSource, value, "PlayBackAudioSource");
            }
            get
            {
                return playBackAudioSource;
            }
        }
        private string duration;
        public string Duration
        {
            set
            {
                SetProperty(ref duration, value, "Duration");
            }
            get
            {
                return duration;
            }
        }
        private string audioSourceName;
        public string AudioSourceName
        {
            set
            {
                SetProperty(ref audioSourceName, value, "AudioSourceName");
            }
            get
            {
                return audioSourceName;
            }
        }
        public override string Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }



        /// <summary>
        /// UnPack runs first, so the two display fields are cleared after decoding. A record that
        /// is not 18 bytes long, or that fails to decode, throws ArgumentException from here.
        /// </summary>
        public ExternalControlInput(byte[] byteOfPack)
            : base()
        {
            UnPack(byteOfPack, 0);
            Duration = "";
            AudioSourceName = "";
        }

        public ExternalControlInput()
            : base()
        {
            Duration = "";
            AudioSourceName = "";
        }

        public override byte[] Pack()
        {
            List<byte> destArray = new List<byte>();
            // Validate always returns true, so packing goes straight to building the record.
            if (Validate())
            {
                if (this.PlayBackAudioSource != null)
                {
                    destArray.Add(PlayBackAudioSource.Kind);
                    // Convert.ToByte throws OverflowException when the source Id is outside 0–255.
                    destArray.Add(Convert.ToByte(PlayBackAudioSource.Id));
                }
                else
                {
                    // Two zero bytes keep the record at its fixed size when no source is set, so
                    // the name always starts at offset 2.
                    destArray.AddRange(new byte[2]);
                }

                // The name fills a fixed 16-byte field, giving 1 + 1 + 16 = 18 bytes in total, the
                // length UnPack requires.
                destArray.AddRange(ByteConverter.ConvertStringToByteArray(this.Name, 16));
            }
            else
            {
                throw new ArgumentException();
            }

            return destArray.ToArray();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 18)
            {
                try
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        memoryStream.Write(byteOfPack, 0, byteOfPack.Length);
                        memoryStream.Position = 0;
                        BinaryReader binaryReader=new BinaryReader(memoryStream);
                        byte kind=binaryReader.ReadByte();
                        // If the factory returns null for an unrecognised kind,
                        // PlayBackAudioSource stays null. The ID byte is still consumed below, so
                        // the name is read from offset 2 in both cases.
                        this.PlayBackAudioSource = AudioSourceFactory.CreateAudioSource(kind);
                        if (this.PlayBackAudioSource != null)
                        {
                            this.PlayBackAudioSource.Id = Convert.ToInt32(binaryReader.ReadByte());
                        }
                        else
                        {
                            binaryReader.ReadByte();
                        }
                        
                        this.Name = ByteConverter.ConvertByteArrayToString(binaryReader.ReadBytes(16));
                    }
                }
                catch
                {
                    // Any read or conversion failure inside the block is reported as a plain
                    // ArgumentException.
                    throw new ArgumentException();
                }
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public override bool Validate()
        {
            bool valid = true;

            return valid;
        }

        public override ValidationResult Validate(string message)
        {
            throw new NotSupportedException();
        }
    }
}
