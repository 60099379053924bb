/*
 * Holds the device-wide system setting: a time adjustment method, 8 external control inputs, 10
 * external control output names, 3 function assignments and a schedule start mode. Pack writes
 * these in that order, adds a padding byte when needed, then a 2-byte checksum and the 2-byte
 * device type ID from DeviceFactory. UnPack checks length, device ID and checksum before
 * rebuilding the collections from fixed-size records. PackCSV writes the same data as sectioned
 * text. IsChanged compares a hash of the current packed bytes with the hash that AcceptChanges
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.Infrastructure.Utilities;
using InvalidDataException = WELVINIA.Framework.Domain.Exception.InvalidDataException;

namespace WELVINIA.Framework.Domain.Setting
{
    public class WELVINIASystemSetting : WELVINIASettingBaseClass, ICSVPackable, System.ComponentModel.IChangeTracking
    {
        /// <summary>
        /// Validate accepts values 0–4, and PackCSV maps each of them to a label.
        /// </summary>
        public byte TimeAdjustMethod { get; set; }
        private List<ExternalControlInput> externalControlInputs;

        //the count of external contral inputs is 8, every item is a external control input object.
        public List<ExternalControlInput> ExternalControlInputs
        {
            set
            {
                SetProperty(ref externalControlInputs, value, "ExternalControlInputs");
            }
            get
            {
                return externalControlInputs;
            }
        }
        private System.Collections.ObjectModel.ObservableCollection<ExternalControlOutput> externalControlOutputNames;

        //the count of external contral outputs is 10, every item is a external control output object.
        public System.Collections.ObjectModel.ObservableCollection<ExternalControlOutput> ExternalControlOutputNames
        {
            set
            {
                SetProperty(ref externalControlOutputNames, value, "ExternalControlOutputNames");
            }
            get
            {
                return externalControlOutputNames;
            }
        }

        //the count of function assignment is 3,every item is a function assignment object.
        public List<FunctionAssignment> FunctionAssignments { get; set; }

        /// <summary>
        /// Validate accepts values 0–2, and the parameterless constructor starts it at 2.
        /// </summary>
        public byte ScheduleStartMode { get; set; }

        /// <summary>
        /// Holds the hash of the packed bytes stored by AcceptChanges; IsChanged compares against
        /// it.
        /// </summary>
        private string originData = "";

        private WELVINIASettingBaseClass setting;

        /// <summary>
        /// Decoding runs during construction, so the array must be exactly 364 bytes, end with this
        /// device's type ID and carry a valid checksum.
        /// </summary>
        public WELVINIASystemSetting(byte[] byeOfPack)
        {
            UnPack(byeOfPack, 0);
        }

        public WELVINIASystemSetting()
        {
            Name = "";
            ScheduleStartMode = 2;
        }

        public WELVINIASystemSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
        }

        /// <summary>
        /// The layout is 1 + 8×18 + 10×16 + 3×18 + 1 = 360 data bytes, then 2 checksum bytes and 2
        /// ID bytes, 364 in total, the length UnPack requires. Validate must pass first, which also
        /// enforces the three collection counts; otherwise InvalidDataException is thrown.
        /// </summary>
        public override byte[] Pack()
        {
            List<byte> data = new List<byte>();
            if (Validate())
            {
                //1-TimeAdjustMethod
                data.Add(this.TimeAdjustMethod);

                //8x18-ExternalControlInputs
                foreach (ExternalControlInput ex in ExternalControlInputs)
                {
                    data.AddRange(ex.Pack());
                }

                //10x16-ExternalControlOutputNames
                foreach (ExternalControlOutput ex in ExternalControlOutputNames)
                {
                    data.AddRange(ex.Pack());
                }

                //3x18-FunctionAssignments
                foreach (FunctionAssignment ex in FunctionAssignments)
                {
                    data.AddRange(ex.Pack());
                }

                //ScheduleStartMode
                data.Add(this.ScheduleStartMode);


                // The device type ID feeds the checksum and also ends the packet, so UnPack on a
                // device with another type ID rejects the packet.
                short deviceType = DeviceFactory.CreateDevice().ID;
                // The checksum input is built from the data before any padding byte is added.
                byte[] checkData = CheckSumGenerator.CreateData4DRMChecksum(data.ToArray(), deviceType);
                // The padding byte keeps the data at an even length ahead of the checksum. With
                // 16-byte output records the data is 360 bytes, so nothing is added.
                if (data.Count % 2 != 0)
                {
                    data.Add(0x00);
                }

                //checksum
                data.AddRange(CheckSumGenerator.CalculateCheckSum(checkData));

                //ID
                data.AddRange(ByteConverter.ConvertInt16ToByteArray(deviceType));
            }
            else
            {
                throw new InvalidDataException("");
            }

            // The packet size is stored in the base class field for later use.
            this.sizeOfPackedData = data.Count;
            return data.ToArray();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        {
            // Any other length throws InvalidDataException before the contents are looked at.
            if (byteOfPack.Length == 364)
            {
                try
                {
                    //verify the ID
                    short ID = DeviceFactory.CreateDevice().ID;
                    // The last two bytes are the device type ID. A mismatch throws
                    // InvalidUnitTypeException before the checksum is checked.
                    short receivedID = ByteConverter.ConvertByteArrayToInt16(new[] { byteOfPack[byteOfPack.Length - 2], byteOfPack[byteOfPack.Length - 1] });
                    if (ID != receivedID)
                    {
                        throw new InvalidUnitTypeException("");
                    }

                    byte[] unpackData;
                    if (byteOfPack.Length % 2 != 0)
                    {
                        unpackData = CheckSumGenerator.NormalizeDataWithChecksum(byteOfPack, (byteOfPack.Length - 4));
                    }
                    else
                    {
                        unpackData = byteOfPack;
                    }

                    // The checksum is checked on the packet before any field is decoded. A failing
                    // packet leaves the current collections untouched and throws
                    // InvalidChecksumException.
                    if (CheckSumGenerator.CheckCheckSum(unpackData))
                    {
                        using (MemoryStream stream = new MemoryStream())
                        {
                            // Only the 360 data bytes go into the stream; the checksum and ID at
                            // the end are left out.
                            stream.Write(byteOfPack, 0, byteOfPack.Length - 4);
                            stream.Position = 0;
                            BinaryReader binaryReader = new BinaryReader(stream);
                            TimeAdjustMethod = binaryReader.ReadByte();
                            if (ExternalControlInputs == null)
                            {
                                ExternalControlInputs = new List<ExternalControlInput>();
                            }
                            else
                            {
                                // The existing list is cleared through the current thread's
                                // dispatcher and then the same list object is refilled, so code
                                // holding a reference to it sees the new items.
                                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                                {
                                    ExternalControlInputs.Clear();
                                }));
                            }

                            for (int i = 0; i < 8; i++)
                            {
                                // Each input takes the next 18 bytes, and Ids are numbered 1–8 in
                                // packet order. A bad record throws ArgumentException out of this
                                // method.
                                ExternalControlInput input = new ExternalControlInput(binaryReader.ReadBytes(18));
                                input.Id = i + 1;
                                ExternalControlInputs.Add(input);
                            }

                            if (ExternalControlOutputNames == null)
                            {
                                ExternalControlOutputNames = new System.Collections.ObjectModel.ObservableCollection<ExternalControlOutput>();
                            }
                            else
                            {
                                // Both branches assign a new collection, so the output names are
                                // replaced rather than cleared, and the setter raises a change
                                // notification.
                                ExternalControlOutputNames = new System.Collections.ObjectModel.ObservableCollection<ExternalControlOutput>();
                            }

                            for (int i = 0; i < 10; i++)
                            {
                                // Each output takes the next 16 bytes, and Ids are numbered 1–10
                                // in packet order.
                                ExternalControlOutput input = new ExternalControlOutput(binaryReader.ReadBytes(16));
                                input.Id = i + 1;
                                ExternalControlOutputNames.Add(input);
                            }

                            if (FunctionAssignments == null)
                            {
                                FunctionAssignments = new List<FunctionAssignment>();
                            }
                            else
                            {
                                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                                {
                                    FunctionAssignments.Clear();
                                }));
                            }

                            for (int i = 0; i < 3; i++)
                            {
                                // Each assignment takes the next 18 bytes, and Ids are numbered
                                // 1–3 in packet order.
                                FunctionAssignment input = new FunctionAssignment(binaryReader.ReadBytes(18));
                                input.Id = i + 1;
                                FunctionAssignments.Add(input);
                            }

                            // The last data byte, at offset 359.
                            ScheduleStartMode = binaryReader.ReadByte();
                        }
                    }
                    else
                    {
                        throw new InvalidChecksumException("");
                    }

                }
                catch
                {
                    throw;
                }
                // Validation runs after decoding, so an out-of-range TimeAdjustMethod or
                // ScheduleStartMode throws InvalidDataException after the fields and collections
                // have already been overwritten.
                if (!Validate())
                {
                    throw new InvalidDataException("");
                }
            }
            else
            {
                throw new InvalidDataException("");
            }
        }

        /// <summary>
        /// Checks the value ranges and the fixed counts 8, 10 and 3. A null collection throws
        /// inside the try and is counted as invalid instead of escaping.
        /// </summary>
        public override bool Validate()
        {
            bool valid = true;
            if (TimeAdjustMethod != 0 &&
                TimeAdjustMethod != 3 &&
                TimeAdjustMethod != 4 &&
                TimeAdjustMethod != 2 &&
                TimeAdjustMethod != 1)
            {
                valid = false;
            }

            if (ScheduleStartMode != 2 &&
               ScheduleStartMode != 1 &&
               ScheduleStartMode != 0)
            {
                valid = false;
            }

            try
            {
                if (ExternalControlInputs.Count != 8)
                {
                    valid = false;
                }

                if (ExternalControlOutputNames.Count != 10)
                {
                    valid = false;
                }

                if (FunctionAssignments.Count != 3)
                {
                    valid = false;
                }
            }
            catch
            {
                valid = false;
            }

            return valid;
        }

        public override ValidationResult Validate(string message)
        {
            throw new NotSupportedException();
        }

        #region ICSVPackable 成员

        /// <summary>
        /// pack csv string in to disk
        /// </summary>
        /// <param name="deviceID">0-DRM-500; 1-DRM-250; 2-DRM-120</param>
        /// <returns></returns>
        public string PackCSV(byte deviceID)
        {
            // deviceID must be 0–2; a byte cannot be below 0. The setting must pass Validate, or
            // ArgumentException is thrown at the end. Time adjustment and schedule sections appear
            // for IDs 0 and 1, inputs for all IDs, the first two function buttons for all IDs, the
            // third only for ID 1, and control outputs for IDs 0 and 1. For example, ID 2 gives
            // only the input section and two button rows.
            if (deviceID < 0 || deviceID > 2)
            {
                throw new ArgumentException();
            }

            if (Validate())
            {
                string destStringSystem = "";
                string destString = "";

                string externalKindString = "";
                string externalNoString = "";
                string externalDurationString = "";
                string externalNameString = "";

                string functionKindString = "";
                string functionNoString = "";
                string functionDurationString = "";
                string functionNameString = "";

                //DRM-500 and DRM-250
                if (deviceID == 0 || deviceID == 1)
                {
                    destStringSystem += "[時刻補正]" + Environment.NewLine;


                    destStringSystem += "時刻補正手段, ";
                    // Validate has already limited TimeAdjustMethod to 0–4, so one of the labelled
                    // cases applies; the default would leave the text unchanged.
                    switch (this.TimeAdjustMethod)
                    {
                        case 4:
                            destStringSystem += "時報音声入力";
                            break;
                        case 2:
                            destStringSystem += "メイク接点入力";
                            break;
                        case 1:
                            destStringSystem += "親時計";
                            break;
                        case 3:
                            destStringSystem += "NTP";
                            break;
                        case 0:
                            destStringSystem += "なし";
                            break;
                        default:
                            destStringSystem = destStringSystem ?? "";
                            break;
                    }
                    destStringSystem += Environment.NewLine;
                }


                //DRM-500 and DRM-250
                if (deviceID == 0 || deviceID == 1)
                {
                    destStringSystem += "[プログラムタイマー]" + Environment.NewLine;
                    destStringSystem += "オートスタート,";
                    // ScheduleStartMode 2, 0 and 1 map to AUTO, ON and OFF; Validate rules out
                    // other values.
                    switch (this.ScheduleStartMode)
                    {
                        case 2:
                            destStringSystem += "AUTO";
                            break;
                        case 0:
                            destStringSystem += "ON";
                            break;
                        case 1:
                            destStringSystem += "OFF";
                            break;
                        default:
                            destStringSystem = destStringSystem ?? "";
                            break;
                    }
                    destStringSystem += Environment.NewLine;
                }

                destStringSystem += "[外部制御入力]" + Environment.NewLine;
                destStringSystem += "番号,名称,種別,No.,再生時間,付加情報" + Environment.NewLine;
                foreach (ExternalControlInput item in ExternalControlInputs)
                {
                    externalKindString = "";
                    externalNoString = "";
                    externalDurationString = "";
                    externalNameString = "";
                    // An input with no source gets a fixed label in the kind column and empty
                    // number, duration and name columns. With a source, the kind and number come
                    // from the source and the duration and name from the display fields.
                    if (item.PlayBackAudioSource != null)
                    {
                        externalKindString = item.PlayBackAudioSource.KindStr;
                        externalNoString = item.PlayBackAudioSource.IDStr;
                        externalDurationString = item.Duration;
                        externalNameString = item.AudioSourceName;
                    }
                    else
                    {
                        externalKindString = "なし";
                    }

                    // Each row has six columns: Id, input name, kind, number, duration and source
                    // name, followed by a newline.
                    destString =
                      String.Format("{0},{1},{2},{3},{4},{5}{6}",
                      item.Id,
                      item.Name,
                      externalKindString,
                      externalNoString,
                      externalDurationString,
                      externalNameString,
                      Environment.NewLine);

                    destStringSystem += destString;
                }

                destStringSystem += "[機能ボタン]" + Environment.NewLine;
                destStringSystem += "ボタン,名称,機能,種別,No.,再生時間,付加情報" + Environment.NewLine;

                string functionString = "";


                // Only indexes 0 and 1 are handled here; index 2 is written below, and only for
                // device ID 1.
                for (int i = 0; i < 2; i++)
                {
                    functionKindString = "";
                    functionNoString = "";
                    functionDurationString = "";
                    functionNameString = "";

                    functionString = "機能なし";
                    FunctionAssignment item = FunctionAssignments[i];
                    if (item.Target != null)
                    {
                        // A program target gets the program labels, its IDStr as number, "-" as
                        // duration and TargetName as name. Any other non-null target is cast to
                        // AudioSource, and Validate ensures it is one of the four audio source
                        // types.
                        if (item.Target.GetType() == typeof(WELVINIAProgram))
                        {
                            functionString = "プログラム差し換え";
                            functionKindString = "プログラム";

                            functionNoString = ((WELVINIAProgram)item.Target).IDStr;

                            functionDurationString = "-";
                            
                            functionNameString = item.TargetName;
                        }
                        else
                        {
                            functionString = "音源データ再生";
                            AudioSource source = ((AudioSource)item.Target);
                            functionKindString = source.KindStr;
                            functionNoString = source.IDStr;
                            functionDurationString = item.TargetDuration;
                            functionNameString = item.TargetName;
                        }
                    }


                    // The button column is "F" followed by the Id, so the first two rows begin F1
                    // and F2.
                    destString =
                        String.Format("{0},{1},{2},{3},{4},{5},{6}{7}",
                        String.Format("F{0}",item.Id),
                        item.Name,
                        functionString,
                        functionKindString,
                        functionNoString,
                        functionDurationString,
                        functionNameString,
                        Environment.NewLine);

                    destStringSystem += destString;
                }

                // The third assignment's row is built the same way as in the loop, with all fields
                // reset first.
                if (deviceID == 1)
                {
                    functionKindString = "";
                    functionNoString = "";
                    functionDurationString = "";
                    functionNameString = "";
                    functionString = "機能なし";
                    FunctionAssignment item = FunctionAssignments[2];
                    if (item.Target != null)
                    {
                        if (item.Target.GetType() == typeof(WELVINIAProgram))
                        {
                            functionString = "プログラム差し換え";
                            functionKindString = "プログラム";

                            functionNoString = ((WELVINIAProgram)item.Target).IDStr;

                            functionDurationString = "-";


                            functionNameString = item.TargetName;
                        }
                        else
                        {
                            functionString = "音源データ再生";
                            AudioSource source = ((AudioSource)item.Target);
                            functionKindString = source.KindStr;
                            functionNoString = source.IDStr;
                            functionDurationString = item.TargetDuration;
                            functionNameString = item.TargetName;
                        }
                    }


                    destString =
                        String.Format("{0},{1},{2},{3},{4},{5},{6}{7}",
                        String.Format("F{0}", item.Id),
                        item.Name,
                        functionString,
                        functionKindString,
                        functionNoString,
                        functionDurationString,
                        functionNameString,
                        Environment.NewLine);

                    destStringSystem += destString;
                }

                //DRM-500 and DRM-250
                if (deviceID == 0 || deviceID == 1)
                {
                    destStringSystem += "[制御出力]" + Environment.NewLine;
                    destStringSystem += "番号,名称" + Environment.NewLine;
                    // Each output gives one row, "Id,Name", in collection order.
                    foreach (ExternalControlOutput item in ExternalControlOutputNames)
                    {
                        destString =
                           String.Format("{0},{1}{2}",
                           item.Id,
                           item.Name,
                           Environment.NewLine);

                        destStringSystem += destString;
                    }
                }
                return destStringSystem;
            }
            throw new ArgumentException();
        }

        public void UnPackCSV(string csvString)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IChangeTracking Members

        /// <summary>
        /// Pack throws InvalidDataException when the setting is invalid, so AcceptChanges and
        /// IsChanged throw as well.
        /// </summary>
        public void AcceptChanges()
        {
            originData = Security.GetHashString(Pack());
        }

        public bool IsChanged
        {
            get
            {
                // Each read packs the whole setting and hashes it. The result is true whenever
                // that hash differs from the one AcceptChanges stored, so AcceptChanges must run
                // first to record a baseline.
                string currentString = Security.GetHashString(Pack());
                if (currentString != originData)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion
    }
}
