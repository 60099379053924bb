/*
 * Decodes a 21-byte status message that names the running program and describes its execution, its
 * playback and its audio source, then range-checks the decoded fields. ExecutionStatus,
 * PlaybackStatus and AudioSourceKind are set through SetProperty with their property names.
 * ProgramID, ProgramName and AudioSourceID are plain auto-properties. The byte-array constructor
 * runs UnPack, so building one from bad bytes throws and yields no object.
 */
using System;
using System.IO;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Validation;
using InvalidDataException = WELVINIA.Framework.Domain.Exception.InvalidDataException;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIAProgramExecutionStatusSetting : WELVINIASettingBaseClass
    {
        private WELVINIASettingBaseClass setting;
	    private byte executionStatus;
	    private byte playbackStatus;
        private byte audioSourceKind;

        public byte ExecutionStatus
        {
            set
            {
                this.SetProperty(ref this.executionStatus, value, "ExecutionStatus");
            }
            get
            {
                return this.executionStatus;
            }
        }

        public byte ProgramID { get; set; }
        public string ProgramName { get; set; }
	

        public byte PlaybackStatus
        {
            set
            {
                this.SetProperty(ref this.playbackStatus, value, "PlaybackStatus");
            }
            get
            {
                return this.playbackStatus;
            }
        }

        public byte AudioSourceKind
        {
            set
            {
                this.SetProperty(ref this.audioSourceKind, value, "AudioSourceKind");
            }
            get
            {
                return this.audioSourceKind;
            }
        }
       
        public byte AudioSourceID { get; set; }
        public WELVINIAProgramExecutionStatusSetting(byte[] byeOfPack)
        {
            this.UnPack(byeOfPack, 0);
        }

        public WELVINIAProgramExecutionStatusSetting()
        {
            this.Name = "";
        }
        public WELVINIAProgramExecutionStatusSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
        }

        public override byte[] Pack()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Fields are read in this order: execution status, program ID, a 16-byte program name,
        /// playback status, audio source kind and audio source ID, giving 1+1+16+1+1+1 = 21. Any
        /// other length throws InvalidDataException before a field is set, and dataSize is ignored.
        /// </summary>
        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if (byteOfPack.Length == 21)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    stream.Write(byteOfPack, 0, byteOfPack.Length);
                    stream.Position = 0;
                    BinaryReader reader = new BinaryReader(stream);

                    this.ExecutionStatus = reader.ReadByte();
                    this.ProgramID = reader.ReadByte();
                    this.ProgramName = ByteConverter.ConvertByteArrayToString(reader.ReadBytes(16));
                    this.PlaybackStatus = reader.ReadByte();
                    this.AudioSourceKind = reader.ReadByte();
                    this.AudioSourceID =  reader.ReadByte();
                }
            }
            else 
                throw new InvalidDataException("");
            // Validation runs after every field is assigned, so when it fails here the instance
            // already holds the rejected values.
            if (!this.Validate())
            {
                throw new InvalidDataException("");
            }
        }

        public override bool Validate()
        {
            // Every check runs and any single failure makes the result false.
            bool valid = true;
            // Execution status and playback status must each be 0 or 1, and audio source kind must
            // be 0 through 4; for example, a kind byte of 5 fails while 4 passes.
            if (this.PlaybackStatus != 0 && this.PlaybackStatus != 1)
                valid = false;
            if (this.AudioSourceKind < 0 || this.AudioSourceKind > 4)
                valid = false;
            if (this.ExecutionStatus != 0 && this.ExecutionStatus != 1)
                valid = false;
            return valid;
        }

        public override ValidationResult Validate(string message)
        {
            throw new NotImplementedException();
        }
    }
}
