/*
 * Moves one sound source file between disk and device, using a kind byte (1 or 4), an ID byte, a
 * 2-byte checksum and an audio file path. For sending, the SD-message constructor points the path
 * at the source file and computes its checksum, but Pack itself returns only the kind and ID. For
 * receiving, the constructor that takes a WELVINIASoundSourceDownloadSetting builds a temporary
 * path ending in "atemp". UnPack must be called once that file exists: it extracts the audio data
 * into a new file without the suffix, deletes the temporary file and verifies the checksum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.Exception;
using InvalidDataException = WELVINIA.Framework.Domain.Exception.InvalidDataException;
using InvalidChecksumException = WELVINIA.Framework.Domain.Exception.InvalidChecksumException;

namespace WELVINIA.Framework.Domain.Setting
{
    [Serializable]
    public class WELVINIASoundSourceSetting : WELVINIASettingBaseClass
    {
        //1:WELVINIASingle
        //4:WELVINIASimple

        private WELVINIASettingBaseClass setting;

        public byte SourceKind { get; set; }
        public byte SourceID { get; set; }

        private string audioPath = "";
        /// <summary>
        /// A null value stored here is read back as an empty string.
        /// </summary>
        public override string SettingFilePath
        {
            get
            {
                if (audioPath == null)
                {
                    audioPath = "";
                }
                return audioPath;
            }
            set
            {
                audioPath = value;
            }
        }

        /// <summary>
        /// The result is the file length rounded up to an even count, plus four bytes. For example,
        /// a 1001-byte file gives 1002 + 4 = 1006. FileInfo.Length throws FileNotFoundException
        /// when the file does not exist.
        /// </summary>
        public override long SizeOfPackedData
        {
            get
            {
                if (audioPath != null)
                {
                    FileInfo fileInfo = new FileInfo(audioPath);
                    long length = fileInfo.Length;
                    if (length % 2 != 0)
                    {
                        length += 1L;
                    }

                    return length + 4L;
                }
                else
                {
                    return 0L;
                }
            }
        }
        public override byte[] Checksum { get; set; }

        public byte[] AudioSourceData { get; set; }

        /// <summary>
        /// Only the first two bytes are read, as kind and ID. A shorter array throws
        /// IndexOutOfRangeException, and a kind other than 1 or 4 throws InvalidDataException.
        /// </summary>
        public WELVINIASoundSourceSetting(byte[] byeOfPack)
        {
            this.SourceKind = byeOfPack[0];
            this.SourceID = byeOfPack[1];
            if (!Validate())
            {
                throw new InvalidDataException("");
            }
        }

        public WELVINIASoundSourceSetting()
        {
            Name = "";
        }

        /// <summary>
        /// Init the instance from an SD audio source.
        /// </summary>
        /// <param name="sdMessage"></param>
        public WELVINIASoundSourceSetting(DMRSDMessage sdMessage)
        {
            // As in the download setting, the simple-message test comes first because every
            // non-null argument passes the DMRSDMessage test.
            if (sdMessage != null && sdMessage.TargetSource != null)
            {
                if (sdMessage is WELVINIASimpleSDMessage)
                {
                    this.SourceKind = 4;
                }
                else if (sdMessage is DMRSDMessage)
                {
                    this.SourceKind = 1;
                }
                
                this.SourceID = Convert.ToByte(sdMessage.IDInNo);
                if (sdMessage.TargetSource != null)
                {
                    audioPath = sdMessage.TargetSource.Path;
                }
                // The checksum covers the file contents together with the kind and ID bytes, the
                // same inputs UnPack uses to verify a received file.
                Checksum = new CheckSumGenerator().CalculateCheckSum(audioPath, new[] { this.SourceKind, this.SourceID });
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public WELVINIASoundSourceSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
            if (setting is WELVINIASoundSourceDownloadSetting)
            {
                WELVINIASoundSourceDownloadSetting obj = (WELVINIASoundSourceDownloadSetting)setting;
                this.SourceID = obj.SourceID;
                this.SourceKind = obj.SourceKind;
                // Both kinds add the same suffix, which UnPack later removes to form the final
                // file path.
                if (this.SourceKind == 1)
                {
                    this.audioPath = obj.ReceivingAudioFilePath + "atemp";
                }
                else if (this.SourceKind == 4)
                {
                    this.audioPath = obj.ReceivingAudioFilePath + "atemp";
                }
                
            }
            else
            {
                throw new ArgumentException("Not correct input");
            }
        }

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
                throw new InvalidDataException("");
            }

            return sourceBytes.ToArray();
        }

        /// <summary>
        /// Both parameters are unused; the input is the file at audioPath. That file holds the kind
        /// and ID (2 bytes), then the audio data, then a 2-byte checksum. A missing file throws
        /// InvalidDataException.
        /// </summary>
        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            if(File.Exists(audioPath))
            {
                try
                {
                    //delete the "atemp"
                    int index = audioPath.IndexOf("atemp");
                    // Everything from the first "atemp" onward is removed, which gives the path of
                    // the output file.
                    string tempString = audioPath.Remove(index);

                    using (FileStream inStream = new FileStream(audioPath, FileMode.Open, FileAccess.Read))
                    {
                        if (inStream.Length > 0)
                        {
                            byte[] sourceKindAndID = new byte[2];
                            BinaryReader binReader = new BinaryReader(inStream);
                            //pos 0
                            inStream.Position = 0;
                            //read source kind and id
                            sourceKindAndID = binReader.ReadBytes(2);
                            // A file whose header names a different kind or ID is rejected before
                            // anything is written.
                            if (this.SourceKind != sourceKindAndID[0] || (this.SourceID != sourceKindAndID[1]))
                            {
                                throw new InvalidDataException("");
                            }

                            //pos at the end
                            inStream.Position = inStream.Length - 2;
                            //read checksum
                            Checksum = binReader.ReadBytes(2);

                            //pos of data
                            inStream.Position = 2;

                            //写入
                            using (FileStream outStream = new FileStream(tempString, FileMode.Create, FileAccess.Write))
                            {
                                //classivied data by 64KB
                                int chunkSize = 64 * 1024;
                                // The Length - 4 data bytes are copied in 64 KB chunks. For
                                // example, a 150,000-byte file has 149,996 data bytes, read as
                                // 65,536, 65,536 and 18,924 bytes. Reading starts at offset 2, so
                                // the trailing checksum is not copied.
                                int split = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(inStream.Length - 4) / Convert.ToDouble(chunkSize)));
                                int reamin = (int)inStream.Length - 4;
                                int thisSize = 0;
                                for (int i = 0; i < split; i++)
                                {
                                    if (reamin > chunkSize)
                                    {
                                        thisSize = chunkSize;
                                        reamin -= thisSize;
                                    }
                                    else
                                    {
                                        thisSize = reamin;
                                    }

                                    byte[] temps = new byte[thisSize];
                                    // Only the bytes actually read are written.
                                    int ret = inStream.Read(temps, 0, thisSize);
                                    outStream.Write(temps, 0, ret);
                                    if (thisSize != ret)
                                    {
                                        thisSize = ret;
                                    }
                                }
                                outStream.Close();
                            }
                        }
                        inStream.Close();
                    }

                    //delete the downloading tempory avo.
                    File.Delete(audioPath);

                    //reset the file path of this setting.
                    audioPath = tempString;

                    //check the checksum
                    CheckSumGenerator checkSumGenerator = new CheckSumGenerator();
                    // The checksum is recomputed over the extracted file plus the kind and ID
                    // bytes, then compared with the two bytes read from the end of the downloaded
                    // file. By this point audioPath already names the extracted file and the
                    // temporary file has been deleted, even if the check fails.
                    byte[] sum = checkSumGenerator.CalculateCheckSum(audioPath, new[] { this.SourceKind, this.SourceID });
                    if (sum[0] != this.Checksum[0] || sum[1] != this.Checksum[1])
                    {
                        throw new InvalidChecksumException("");
                    }
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                throw new InvalidDataException("");
            }

            if (!Validate())
            {
                throw new ArgumentException();
            }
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
