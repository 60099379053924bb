/*
 * Encodes a playback control command as a three-byte block: source kind, source ID and status.
 * Status 1 zeroes the two source bytes, while status 0 sends the stored kind and ID. Pack runs
 * Validate first and throws InvalidDataException on failure. UnPack is not supported.
 */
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
                // For example, status 0 with kind 2 and ID 7 packs as { 2, 7, 0 }, and status 1
                // always packs as { 0, 0, 1 }.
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
            if (PlaybackStatus != 0 &&
                PlaybackStatus != 1)
            {
                valid = false;
            }

            // AudioSourceKind must be 0 to 4 even for status 1, where it is not written.
            if (AudioSourceKind != 3 &&
                 AudioSourceKind != 1 &&
                 AudioSourceKind != 2 &&
                 AudioSourceKind != 4 &&
                 AudioSourceKind != 0)
            {
                valid = false;
            }

            return valid;
        }

    }
}
