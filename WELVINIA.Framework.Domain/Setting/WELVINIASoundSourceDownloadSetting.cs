/*
 * Describes which sound source to request from the device: a kind byte (1 or 4) and an ID byte,
 * packed as two bytes. It is built from an SD message. ReceivingAudioFilePath is not packed;
 * WELVINIASoundSourceSetting reads it to find the received file. Decoding is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.Exception;

namespace WELVINIA.Framework.Domain.Setting
{
    [Serializable]
    public class WELVINIASoundSourceDownloadSetting : WELVINIASettingBaseClass
    {
        //1:WELVINIASingle
        //4:WELVINIASimple
        public byte SourceKind { get; set; }
        public byte SourceID { get; set; }
        public string ReceivingAudioFilePath { get; set; }

        public WELVINIASoundSourceDownloadSetting(byte[] byeOfPack)
        {
            UnPack(byeOfPack, 0);
        }

        public WELVINIASoundSourceDownloadSetting()
        {
            Name = "";
        }

        /// <summary>
        /// The simple-message test has to come first. Every non-null argument also passes the
        /// DMRSDMessage test, so the other order would give kind 1 for every message.
        /// </summary>
        public WELVINIASoundSourceDownloadSetting(DMRSDMessage sdMessage)
        {
            if (sdMessage != null)
            {
                if (sdMessage is WELVINIASimpleSDMessage)
                {
                    this.SourceKind = 4;
                }
                else if (sdMessage is DMRSDMessage)
                {
                    this.SourceKind = 1;
                }

                // Convert.ToByte throws OverflowException when IDInNo is outside 0–255.
                this.SourceID = Convert.ToByte(sdMessage.IDInNo);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// The output is always two bytes; for example, kind 4 with ID 12 gives {4, 12}. A kind
        /// other than 1 or 4 fails Validate and throws ArgumentException.
        /// </summary>
        public override byte[] Pack()
        {
            List<byte> sourceBytes = new List<byte>(); //2 bytes

            if (Validate())
            {
                sourceBytes.Add(this.SourceKind);
                sourceBytes.Add(this.SourceID);
            }
            else
            {
                throw new ArgumentException();
            }

            return sourceBytes.ToArray();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            throw new NotSupportedException();
        }

        public override bool Validate()
        {
            bool valid = true;

            if (SourceKind != 1 && SourceKind != 4)
            {
                return false;
            }

            return valid;
        }

        public override ValidationResult Validate(string message)
        {
            throw new NotSupportedException();
        }
    }
}
