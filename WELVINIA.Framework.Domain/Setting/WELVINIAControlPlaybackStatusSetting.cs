using System.Collections.Generic;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Validation;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIAControlPlaybackStatusSetting : WELVINIASettingBaseClass
    {
        private byte playbackStatus;
        public byte PlaybackStatus
        {
            set
            {
                SetProperty(ref playbackStatus, value);
            }
            get
            {
                return playbackStatus;
            }
        }
        public byte AudioSourceKind { get; set; }
        public byte AudioSourceID { get; set; }
        public WELVINIAControlPlaybackStatusSetting(byte[] byeOfPack)
        {
            UnPack(byeOfPack, 0);
        }

        public WELVINIAControlPlaybackStatusSetting()
        {
            Name = "";
        }
        public override byte[] Pack()
        {
            List<byte> packData = new List<byte>();

            if (Validate())
            {
                if (PlaybackStatus == 1)
                {
                    packData.Add(0);
                    packData.Add(0);
                }
                else if (PlaybackStatus == 0)
                {
                    packData.Add(AudioSourceKind);
                    packData.Add(AudioSourceID);
                }
                packData.Add(PlaybackStatus);
            }
            else
            {
                throw new InvalidDataException("");
            }

            sizeOfPackedData = packData.Count;
            return packData.ToArray();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            throw new System.NotSupportedException();
        }

        public override bool Validate()
        {
            bool valid = true;
            if (PlaybackStatus != (byte)0 &&
                PlaybackStatus != (byte)1)
            {
                valid = false;
            }

            if (AudioSourceKind != (byte)3 &&
                 AudioSourceKind != (byte)1 &&
                 AudioSourceKind != (byte)2 &&
                 AudioSourceKind != (byte)4 &&
                 AudioSourceKind != (byte)0)
            {
                valid = false;
            }

            return valid;
        }

    }
}
