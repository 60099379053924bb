/*
 * Holds an audio configuration of 255 SD messages and 50 playlists and converts it to and from a
 * binary block. The block ends in a checksum and a two-byte device ID. UnPack checks the length,
 * an optional device match and the checksum. It then reads every SD message before any playlist,
 * so that each playlist can be rebuilt against the finished list, and finally requires exactly
 * those counts. PackCSV renders the same data as a three-section text report. AcceptChanges and
 * IsChanged detect edits by comparing hashes of the packed bytes and of the serialized audio
 * sources.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Validation;

namespace WELVINIA.Framework.Domain.Setting
{
    [Serializable]
    public class WELVINIAAudioSetting : WELVINIASettingBaseClass, ICSVPackable, System.ComponentModel.IChangeTracking
    {
        WELVINIASettingBaseClass setting;
        private ObservableCollection<DMRSDMessage> sdMessages;
        public ObservableCollection<DMRSDMessage> SDMessages
        {
            set
            {
                SetProperty(ref sdMessages, value);
            }
            get
            {
                return sdMessages;
            }
        }
        public ObservableCollection<WELVINIAPlayList> PlayLists { get; set; }

        public WELVINIAAudioSetting(ObservableCollection<DMRSDMessage> sdmessages, ObservableCollection<WELVINIAPlayList> playlists)
        {
            IsIgnoreUnitType = true; // Ignore when access to8021 test in man-test
            SDMessages = sdmessages;
            PlayLists = playlists;
        }

        public WELVINIAAudioSetting()
        {
            IsIgnoreUnitType = true; // Ignore when access to8021 test in man-test
            SDMessages = new ObservableCollection<DMRSDMessage>();
            PlayLists = new ObservableCollection<WELVINIAPlayList>();
        }

        /// <summary>
        /// Parses the block at once, so any length, checksum or count failure in UnPack propagates
        /// out of this constructor.
        /// </summary>
        public WELVINIAAudioSetting(byte[] byeOfPack)
        {
            IsIgnoreUnitType = true; // Ignore when access to8021 test in man-test
            UnPack(byeOfPack, 0);
        }

        /// <summary>
        /// Keeps the given setting but leaves SDMessages and PlayLists null. UnPack creates both
        /// collections when it runs.
        /// </summary>
        public WELVINIAAudioSetting(WELVINIASettingBaseClass setting)
        {
            IsIgnoreUnitType = true; // Ignore when access to8021 test in man-test
            this.setting = setting;
        }

        /// <summary>
        /// Layout: every SD message pack, then every playlist pack, optional zero padding to an
        /// even length, the checksum bytes, and finally the device ID as two bytes.
        /// </summary>
        public override byte[] Pack()
        {
            List<byte> packData = new List<byte>();

            try
            {
                foreach (DMRSDMessage item in SDMessages)
                {
                    packData.AddRange(item.Pack());
                }

                foreach (WELVINIAPlayList playlist in PlayLists)
                {
                    packData.AddRange(playlist.Pack());
                }

                {
                    // The device ID comes from the current device at pack time, so the same data
                    // packed on another device gives a different checksum and trailer.
                    var realDeviceID = DeviceFactory.CreateDevice().ID;
                    {
                        var createdCheckSumData = CheckSumGenerator.CreateData4DRMChecksum(packData.ToArray(), realDeviceID);

                        // The checksum input was taken before this padding is added. UnPack
                        // normalizes any input whose total length is odd before it checks the
                        // checksum.
                        if (packData.Count % 2 != 0)
                        {
                            packData.Add(0);
                        }

                        packData.AddRange(CheckSumGenerator.CalculateCheckSum(createdCheckSumData));
                        packData.AddRange(ByteConverter.ConvertInt16ToByteArray(realDeviceID));
                    }
                }
            }

            catch
            {
                // Rethrows unchanged, which keeps the original stack trace.
                throw;
            }

            // Cached so that SizeOfPackedData does not have to pack again.
            sizeOfPackedData = packData.Count;
            return packData.ToArray();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // 5845 is the smallest block the fixed layout can fill: 255 messages × 19 bytes =
            // 4845, plus 50 playlists of at least 20 bytes = 1000. Shorter input raises
            // InvalidChecksumException.
            if (byteOfPack.Length >= 5845)
            {
                try
                {
                    // Every constructor sets IsIgnoreUnitType to true, so this device check runs
                    // only if a caller clears the flag first.
                    if (this.IsIgnoreUnitType == false) // ignore unit type
                    {
                        var realDeviceType = DeviceFactory.CreateDevice().ID;

                        // The last two bytes hold the device ID that Pack appended.
                        var isDeviceTypeMatches = ByteConverter.ConvertByteArrayToInt16(new byte[] { byteOfPack[byteOfPack.Length - 2], byteOfPack[byteOfPack.Length - 1] });

                        if (realDeviceType != isDeviceTypeMatches)
                        {
                            throw new InvalidUnitTypeException("");
                        }
                    }


                    byte[] normalizedData;
                    // Odd-length input is normalized by passing the length minus four, and the
                    // checksum is checked on the result. Even-length input is checked as it is.
                    if (byteOfPack.Length % 2 != 0)
                    {
                        normalizedData = CheckSumGenerator.NormalizeDataWithChecksum(byteOfPack, byteOfPack.Length - 4);
                    }

                    else
                    {
                        normalizedData = byteOfPack;
                    }
                    // check data valid
                    if (CheckSumGenerator.CheckCheckSum(normalizedData))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            // Parsing reads the original bytes, not normalizedData, so the stream
                            // starts at the first SD message.
                            ms.Write(byteOfPack, 0, byteOfPack.Length);
                            ms.Position = 0;
                            BinaryReader r = new BinaryReader(ms);

                            if (SDMessages == null)
                                SDMessages = new ObservableCollection<DMRSDMessage>();
                            else
                                SDMessages.Clear();

                            // Exactly 255 records of 19 bytes are read, whatever their content.
                            // IDInNo numbers them 1 to 255, and each gets a WAV file name built
                            // from its ID.
                            for (int i = 0; i < 255; i++)
                            {
                                DMRSDMessage sdmessage = new DMRSDMessage();
                                sdmessage.UnPack(r.ReadBytes(19/* 16 + 2 + 1*/), 0);//ID = 16bytes, Duration = 2bytes, Format = 1byte
                                sdmessage.IDInNo = i + 1;
                                sdmessage.FileName = sdmessage.ID + ".wav";
                                WELVINIAAudioFile audioFile = new WELVINIAAudioFile { Name = sdmessage.ID + ".wav" };
                                sdmessage.TargetSource = audioFile;
                                SDMessages.Add(sdmessage);
                            }

                            long streamPos = 0;
                            {
                                int contentBytes = 0;
                                if (PlayLists == null)
                                    PlayLists = new ObservableCollection<WELVINIAPlayList>();
                                else
                                    PlayLists.Clear();

                                for (int i = 0; i < 50; i++)
                                {
                                    // Playlists have variable length. The byte after each 19-byte
                                    // header gives the item count, so the reader peeks at it and
                                    // then rewinds. With 3 items the record is 20 + 3 × 4 = 32
                                    // bytes.
                                    streamPos = ms.Position;
                                    r.ReadBytes(19/* 16 + 2 + 1*/);
                                    contentBytes = r.ReadByte();
                                    int playlistBytes = 20 + contentBytes * 4;
                                    ms.Position = streamPos;
                                    WELVINIAPlayList playlist = new WELVINIAPlayList();
                                    playlist.UnPack(r.ReadBytes(playlistBytes), 0);
                                    playlist.IDInNo = i + 1;
                                    // Messages are read first because each playlist is rebuilt
                                    // against the complete SDMessages list.
                                    playlist.RecreateSDMessageList(SDMessages);
                                    PlayLists.Add(playlist);
                                }
                            }
                        }
                    }
                    else
                    {
                        // A checksum mismatch raises InvalidDataException, while a too-short block
                        // raises InvalidChecksumException.
                        throw new Exception.InvalidDataException("");
                    }
                }

                catch (System.Exception)
                {
                    throw;
                }
            }
            else
            {
                throw new InvalidChecksumException("");
            }

            // Runs after every successful parse and rejects any result that lacks 255 messages and
            // 50 playlists.
            if (Validate() == false)
            {
                throw new Exception.InvalidDataException("");
            }
        }

        /// <summary>
        /// Returns true only when both collections exist with exactly 255 messages and 50
        /// playlists. It checks no content.
        /// </summary>
        public override bool Validate()
        {

            if (SDMessages == null || PlayLists == null)
            {
                return false;
            }

            if (SDMessages.Count != 255 || PlayLists.Count != 50)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks every message name and then every playlist name for length (limit 16) and
        /// characters. It stops at the first failure, shows the matching error dialog and returns
        /// that code.
        /// </summary>
        public override ValidationResult Validate(string message)
        {
            for (int i = 0; i < SDMessages.Count; i++)
            {
                if (StringValidation.ValidateStringLength(SDMessages[i].Name, 16).Code != ErrorCode.OK)
                {
                    CustomMessageBox.ShowDialog(Resources.Properties.Resources.ErrorCodeInvalidStringLength);
                    return new ValidationResult { Code = ErrorCode.InvalidStringLength };
                }

                if (StringValidation.ValidateStringCharacters(SDMessages[i].Name).Code != ErrorCode.OK)
                {
                    CustomMessageBox.ShowDialog(Resources.Properties.Resources.ErrorCodeInvalidCharacter);
                    return new ValidationResult { Code = ErrorCode.InvalidCharacter };
                }
            }

            for (int i = 0; i < PlayLists.Count; i++)
            {
                if (StringValidation.ValidateStringLength(PlayLists[i].Name, 16).Code != ErrorCode.OK)
                {
                    CustomMessageBox.ShowDialog(Resources.Properties.Resources.ErrorCodeInvalidStringLength);
                    return new ValidationResult { Code = ErrorCode.InvalidStringLength };
                }


                if (StringValidation.ValidateStringCharacters(PlayLists[i].Name).Code != ErrorCode.OK)
                {
                    CustomMessageBox.ShowDialog(Resources.Properties.Resources.ErrorCodeInvalidCharacter);
                    return new ValidationResult { Code = ErrorCode.InvalidCharacter };
                }
            }

            return new ValidationResult { Code = ErrorCode.OK };
        }

  
        /// <summary>
        /// Requires the counts checked by Validate(), otherwise throws ArgumentException. The
        /// output has three sections: SD messages, playlists, and the item list of each playlist.
        /// </summary>
        public string PackCSV(byte deviceID)
        {
            if (Validate())
            {
                string csvString = "";
                string sdmText = "";
                string tmpDuration = "";
                string tmpSize = "";
                string tmpFrequency = "";
                string tmpInterval = "";
                string filename = "";
                string tmpShuffle = "";

                csvString = "[SDメッセージ]" + System.Environment.NewLine;
                csvString += "No.,名称,再生時間,サイズ,再生回数,再生間隔,ファイル名";
                csvString += System.Environment.NewLine;

                foreach (DMRSDMessage item in SDMessages)
                {
                    tmpDuration = "";
                    tmpSize = "";
                    tmpFrequency = "";
                    tmpInterval = "";
                    filename = "";

                    // A message without a TargetSource produces a row with only its ID and name
                    // filled.
                    if (item.TargetSource != null)
                    {
                        tmpDuration = StringConverter.GetDurationString(item.Duration);
                        tmpSize = StringConverter.GetSizeString(item.TargetSource.Size);

                        if (item.Frequency > 0)
                        {
                            tmpFrequency = StringConverter.GetFrequencyString(item.Frequency);
                        }
                        else
                        {
                            tmpFrequency = "-";
                        }

                        // Negative values and int.MaxValue both print as "-". Only values from 0
                        // up to int.MaxValue - 1 are formatted.
                        if (item.Interval >= 0 && item.Interval < int.MaxValue)
                        {
                            tmpInterval = StringConverter.GetIntevalString(item.Interval);
                        }

                        else if (item.Interval == int.MaxValue)
                        {
                            tmpInterval = "-";
                        }
                        else
                        {
                            tmpInterval = "-";
                        }

                        filename = item.FileName;
                    }

                    sdmText = string.Format("{0},{1},{2},{3},{4},{5},{6}",
                    item.ID,
                    item.Name,
                    tmpDuration,
                    tmpSize,
                    tmpFrequency,
                    tmpInterval,
                    filename
                    );

                    sdmText += System.Environment.NewLine;

                    csvString += sdmText;

                }

                csvString += "[プレイリスト]";
                csvString += System.Environment.NewLine;
                csvString += "No.,名称,再生時間,再生回数,再生間隔,シャッフル";
                csvString += System.Environment.NewLine;

                foreach (var playlist in PlayLists)
                {
                    tmpDuration = "";
                    tmpSize = "";
                    tmpFrequency = "";
                    tmpInterval = "";
                    filename = "";
                    tmpShuffle = "";

                    // Duration is left blank for an empty playlist. This section has no size or
                    // file name column.
                    if (playlist.Items.Count > 0)
                    {
                        tmpDuration = StringConverter.GetDurationString(playlist.Duration);
                    }

                    if (playlist.Frequency > 0)
                    {
                        tmpFrequency = StringConverter.GetFrequencyString(playlist.Frequency);
                    }
                    else
                    {
                        tmpFrequency = "-";
                    }

                    if (playlist.Interval >= 0 && playlist.Interval < int.MaxValue)
                    {
                        tmpInterval = StringConverter.GetIntevalString(playlist.Interval);
                    }

                    else if (playlist.Interval == int.MaxValue)
                    {
                        tmpInterval = "-";
                    }
                    else
                    {
                        tmpInterval = "-";
                    }

                    if (playlist.Shuffle == true)
                    {
                        tmpShuffle = "ON";
                    }
                    else
                    {
                        tmpShuffle = "OFF";
                    }

                    sdmText = string.Format("{0},{1},{2},{3},{4},{5}",
                    playlist.ID,
                    playlist.Name,
                    tmpDuration,
                    tmpFrequency,
                    tmpInterval,
                    tmpShuffle
                    );

                    sdmText += System.Environment.NewLine;

                    csvString += sdmText;
                }

                csvString += "[プレイリストの構成]";
                csvString += System.Environment.NewLine;

                foreach (var playlist in PlayLists)
                {
                    csvString += string.Format("<{0}>", playlist.ID);
                    csvString += System.Environment.NewLine;
                    csvString += "順番,No.,名称,再生時間,無音";
                    csvString += System.Environment.NewLine;
                    for (int i = 0; i < playlist.Items.Count; i++)
                    {
                        tmpDuration = "";
                        tmpInterval = "";

                        if (playlist.Items[i].SDMessage != null)
                        {
                            if (playlist.Items[i].SDMessage.TargetSource != null)
                            {
                                tmpDuration = StringConverter.GetDurationString(playlist.Items[i].SDMessage.Duration);
                            }


                            if (playlist.Items[i].SilentTime >= 0)
                            {
                                // The stored value is divided by 10 before formatting, so 25 is
                                // printed from 2.5.
                                var silentTime = ((float)playlist.Items[i].SilentTime) / 10;
                                tmpInterval = StringConverter.GetIntevalString(silentTime);
                            }
                            else
                            {
                                tmpInterval = "-";
                            }
                        }

                        // An item without an SDMessage still gets a row, with its 1-based position
                        // and blank ID, name, duration and interval.
                        sdmText = string.Format("{0},{1},{2},{3},{4}",
                        i + 1,
                        playlist.Items[i].SDMessage != null ? playlist.Items[i].SDMessage.ID : "",
                        playlist.Items[i].SDMessage != null ? playlist.Items[i].SDMessage.Name : "",
                        tmpDuration,
                        tmpInterval
                        );

                        sdmText += System.Environment.NewLine;

                        csvString += sdmText;
                    }
                }

                return csvString;
            }

            throw new System.ArgumentException();
        }

        /// <summary>
        /// CSV import is not supported, so every call throws.
        /// </summary>
        public void UnPackCSV(string csvString)
        {
            throw new System.NotSupportedException();
        }

        private string originData = "";
        /// <summary>
        /// Takes a snapshot made of two hashes: one of the packed bytes and one of the serialized
        /// audio sources of the messages that have one. Pack writes the current device ID, so the
        /// snapshot also depends on that ID.
        /// </summary>
        public void AcceptChanges()
        {
            originData = Security.GetHashString(Pack());
            originData += Security.GetHashString(SerializationService.SerializeToByteArray(SDMessages.Where(p => p.TargetSource != null).Select(p => p.TargetSource).ToList()));
        }
        /// <summary>
        /// Recomputes the same two hashes and compares them with the snapshot. Each read runs a
        /// full Pack and a serialization.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                var str = Security.GetHashString(Pack());
                str += Security.GetHashString(SerializationService.SerializeToByteArray(SDMessages.Where(p => p.TargetSource != null).Select(p => p.TargetSource).ToList()));
                if (str != originData)
                    return true;
                return false;
            }
        }
    }
}
