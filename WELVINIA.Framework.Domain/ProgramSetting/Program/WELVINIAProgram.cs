/*
 * Models a numbered, named program whose Settings hold schedule timelines, each owning the time
 * blocks for one control target, and converts it to and from bytes. Pack writes the ID byte, a
 * 16-byte name and a 2-byte total of time blocks across all timelines, then each timeline's own
 * packed bytes in Settings order. UnPack reads the same header and rebuilds a fixed set of empty
 * timelines through CreateNewSetting. It then reads 9-byte steps and routes each block by type and
 * ControlTargetID into its timeline through the typed filter properties.
 */
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using WELVINIA.Framework.Resources.Properties;
using Converter = WELVINIA.Infrastructure.Converter;

namespace WELVINIA.Framework.Domain.ProgramSetting.Program
{
    [Serializable]
    public class WELVINIAProgram : BindableBase, IBinaryPackable
    {
        private byte id;
        private string name;
        private IList<ScheduleTimeline> settings;

        public byte ID
        {
            get { return id; }
            set
            {
                SetProperty(ref id, value);
            }
        }

        public string IDStr
        {
            get
            {
                // 0 shows the None resource text, 1 to 254 a two-digit D code such as "D05", and
                // 255 an empty string.
                if (ID == 0x00)
                {
                    return WELVINIA.Framework.Resources.Properties.Resources.None;
                }
                if (ID > 0 && ID != byte.MaxValue)
                {
                    return string.Format("D{0:d2}", ID);
                }
                return "";
            }
        }

        public string IDName
        {
            get
            {
                // Unlike IDStr, every ID gets a D code here, for example ID 5 named "Morning"
                // gives "D05 : Morning".
                if (string.IsNullOrEmpty(Name))
                {
                    return string.Format("D{0:d2}", ID);
                }
                else
                {
                    return string.Format("D{0:d2}", ID) + " : " + Name;
                }
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                // IDName is derived from Name, so it is announced as changed too.
                SetProperty(ref name, value);
                OnPropertyChanged("IDName");
            }
        }

        public IList<ScheduleTimeline> Settings
        {
            get { return settings; }
            set { SetProperty(ref settings, value); }
        }

        public List<ScheduleTimeline> ExternalOutputScheduleTimelines
        {
            get
            {
                // Each filter builds a new list on every read and returns null when Settings is
                // null or empty. The Timelines collections reached through the list are those held
                // in Settings, so blocks added through it land in Settings.
                if (Settings != null && Settings.Count > 0)
                {
                    return Settings.Where(s => s is ControlExternalOutputScheduleTimeline).ToList();
                }
                return null;
            }
        }

        public List<ScheduleTimeline> ControlOtherWELVINIAScheduleTimelines
        {
            get
            {
                if (Settings != null && Settings.Count > 0)
                {
                    return Settings.Where(s => s is ControlOtherWELVINIAScheduleTimeline).ToList();
                }
                else
                {
                    return null;
                }
            }
        }

        public List<ScheduleTimeline> PlayAudioSourceScheduleTimelines
        {
            get
            {
                if (Settings != null && Settings.Count > 0)
                {
                    return Settings.Where(s => s is PlayAudioSourceScheduleTimeline).ToList();
                }
                return null;
            }
        }

        public List<ScheduleTimeline> VolumeControlScheduleTimelines
        {
            get
            {
                if (Settings != null && Settings.Count > 0)
                {
                    return Settings.Where(s => s is VolumeControlScheduleTimeline).ToList();
                }
                return null;
            }
        }

        public WELVINIAProgram(byte id, string programname)
        {
            this.ID = id;
            this.Name = programname;
            this.settings = new List<ScheduleTimeline>();
        }

        public WELVINIAProgram(byte id)
        {
            this.ID = id;
            // The default name is "Program " plus the ID, for example "Program 3".
            this.Name = "Program " + id;
            this.settings = new List<ScheduleTimeline>();
        }

        public WELVINIAProgram()
        {
            this.settings = new List<ScheduleTimeline>();
        }

        public byte[] Pack()
        {
            List<byte> listByteOfPack = new List<byte>();
            byte ProgramIDByte = Convert.ToByte(this.ID);
            byte[] tempNameArray = new byte[16];
            byte[] tempNameByte = Converter.ByteConverter.ConvertStringToByteArray(this.Name, 16);

            System.Buffer.BlockCopy(tempNameByte, 0, tempNameArray, 0, tempNameByte.Length);

            // Counts blocks across all timelines and casts the total to short. UnPack reads back
            // this many 9-byte steps; the number of timelines is not written.
            short numberOfItemInTimeline = 0;
            if (Settings != null)
            {
                foreach (var schedule in Settings)
                {
                    numberOfItemInTimeline += (short)schedule.Timelines.Count;
                }
            }
            byte[] numberOfItemArray = Converter.ByteConverter.ConvertInt16ToByteArray(numberOfItemInTimeline);

            // The header is 1 + 16 + 2 = 19 bytes, the minimum UnPack accepts. For example, ID 2
            // with no blocks gives 19 header bytes followed by whatever each timeline's Pack adds.
            listByteOfPack.Add(ProgramIDByte);
            //Convert programName to block 16 bytes
            listByteOfPack.AddRange(tempNameArray);
            listByteOfPack.AddRange(numberOfItemArray);

            if (Settings != null)
            {
                try
                {
                    foreach (ScheduleTimeline scheduleTimeline in Settings)
                    {
                        listByteOfPack.AddRange(scheduleTimeline.Pack());
                    }
                }
                catch
                {
                    throw;
                }
            }
            return listByteOfPack.ToArray();
        }

        public void UnPack(byte[] byteOfPack, int dataSize)
        {
            //Min 1 + 16 + 2 = 19 + data after
            if (byteOfPack.Length >= (1 + 16 + 2))
            {
                try
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        // Existing timelines have their blocks cleared before being replaced
                        // below, so any other holder of those timeline objects sees them empty. A
                        // null Settings is first filled with fresh timelines.
                        if (settings == null)
                        {
                            CreateNewSetting();
                        }
                        else
                        {
                            foreach (var item in settings)
                            {
                                item.Timelines.Clear();
                            }
                        }

                        memoryStream.Write(byteOfPack, 0, byteOfPack.Length);
                        memoryStream.Position = 0;

                        BinaryReader Br = new System.IO.BinaryReader(memoryStream);
                        this.ID = Convert.ToByte(Br.ReadByte());
                        this.Name = Converter.ByteConverter.ConvertByteArrayToString(Br.ReadBytes(16));
                        // The 2-byte count gives how many 9-byte steps follow.
                        int numberOfItem = Converter.ByteConverter.ConvertByteArrayToInt16(Br.ReadBytes(2));
                        //Create new settings
                        CreateNewSetting();
                        // Settings must be rebuilt before the steps are read, since each step is
                        // routed into a timeline found through Settings.
                        for (int count = 0; count < numberOfItem; count++)
                        {
                            AddStepToSetting(Br.ReadBytes(9));
                        }
                    }

                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        void AddTimeBlockToScheduleTimelines(List<ScheduleTimeline> scheduleTimelines, TimeBlockModel timeBlock)
        {
            // Only the first timeline with the block's ControlTargetID receives it, and the
            // block's Id becomes its 1-based position there. For example, the third block for
            // external output 4 gets Id 3. A block matching no timeline is dropped.
            foreach (var item in scheduleTimelines)
            {
                if (timeBlock.ControlTargetID == item.ControlTargetID)
                {
                    timeBlock.Id = item.Timelines.Count + 1;
                    item.Timelines.Add(timeBlock);
                    break;
                }
            }
        }

        void AddStepToSetting(byte[] stepInByte)
        {
            // The first byte selects the block type through TimeBlockFactory, and the whole 9-byte
            // step, that byte included, is passed to its UnPack.
            var timeBlock = TimeBlockFactory.CreateTimeBlockModel(stepInByte[0]);
            timeBlock.UnPack(stepInByte, 0);
            // Block types matching none of the four branches are not added to any timeline.
            if (timeBlock is TimeBlockModelControlOtherWELVINIA)
            {
                AddTimeBlockToScheduleTimelines(this.ControlOtherWELVINIAScheduleTimelines, timeBlock);
            }
            else if (timeBlock is TimeBlockModelPlayAudioSource)
            {
                AddTimeBlockToScheduleTimelines(this.PlayAudioSourceScheduleTimelines, timeBlock);
            }
            else if (timeBlock is TimelineBlockModelControlExternalOutput)
            {
                AddTimeBlockToScheduleTimelines(this.ExternalOutputScheduleTimelines, timeBlock);
            }
            else if (timeBlock is TimelineBlockModelVolumeControl)
            {
                AddTimeBlockToScheduleTimelines(this.VolumeControlScheduleTimelines, timeBlock);
            }
        }

        public void CreateNewSetting()
        {
            // Builds 21 empty timelines in a fixed order: 1 play audio, external outputs 1 to 10,
            // 1 volume control, then other controls 1 to 9. ControlTargetID restarts at 1 for each
            // type, and Pack writes the timelines in this order.
            var result = new List<ScheduleTimeline>();

            for (int i = 0; i < 1; i++)
            {
                result.Add(new PlayAudioSourceScheduleTimeline()
                {
                    Timelines = new ObservableCollection<TimeBlockModel>(),
                    ControlTargetID = i + 1
                });
            }

            for (int i = 0; i < 10; i++)
            {
                result.Add(new ControlExternalOutputScheduleTimeline()
                {
                    Timelines = new ObservableCollection<TimeBlockModel>(),
                    ControlTargetID = i + 1
                });
            }

            for (int i = 0; i < 1; i++)
            {
                result.Add(new VolumeControlScheduleTimeline()
                {
                    Timelines = new ObservableCollection<TimeBlockModel>(),
                    ControlTargetID = i + 1
                });
            }

            for (int i = 0; i < 9; i++)
            {
                result.Add(new ControlOtherWELVINIAScheduleTimeline()
                {
                    Timelines = new ObservableCollection<TimeBlockModel>(),
                    ControlTargetID = i + 1
                });
            }

            // Assigned through the property, so the replacement raises a change notification.
            Settings = result;
        }
    }
}
