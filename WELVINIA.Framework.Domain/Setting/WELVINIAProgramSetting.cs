using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.Enums;
using ByteConverter = WELVINIA.Infrastructure.Converter.ByteConverter;
using StringConverter = WELVINIA.Infrastructure.Converter.StringConverter;

namespace WELVINIA.Framework.Domain.Setting
{
    /// <summary>
    /// a set of settings that are used to config program
    /// </summary>
    public class WELVINIAProgramSetting : WELVINIASettingBaseClass, ICSVPackable, IChangeTracking
    {
        private WELVINIASettingBaseClass setting = null;
        private HourInDay programChangeTime = null;

        /// <summary>
        /// time to change program for each day
        /// </summary>
        public HourInDay ProgramChangeTime
        {
            // Lazily creates 0:00:00 so readers never see null.
            get
            {
                if (programChangeTime == null)
                {
                    // default = 0:00:00
                    programChangeTime = new HourInDay(0);
                }
                return programChangeTime;
            }

            // Also pushes the time to StartTimeTimelineRow, so any assignment, including in
            // UnPack, updates the timeline start.
            set
            {
                programChangeTime = value;
                StartTimeTimelineRow.SetChangeTime(programChangeTime);
            }
        }

        /// <summary>
        /// array of programs
        /// </summary>
        public ObservableCollection<WELVINIAProgram> Programs { get; set; }

        /// <summary>
        /// list of year schedules
        /// </summary>
        public ObservableCollection<WELVINIAScheduleModel> Schedules { get; set; }
        
        /// <summary>
        /// list of days in a week assigned to default program
        /// </summary>
        public ObservableCollection<int> WeeklySchedules { get; set; }

        /// <summary>
        /// object to store list of holidays and bonus date in year
        /// </summary>
        public HolidayScheduleData HolidayScheduleDatas { get; set; }

        /// <summary>
        /// Hash of the Pack output at the last AcceptChanges; IsChanged compares against it.
        /// </summary>
        private string originData = "";

        /// <summary>
        /// Goes through the setter, so StartTimeTimelineRow is updated too. The collections stay
        /// null, so Validate fails until they are set.
        /// </summary>
        public WELVINIAProgramSetting()
        {
            ProgramChangeTime = new HourInDay();
            ProgramChangeTime.Hours = 0;
            ProgramChangeTime.Minutes = 0;
            ProgramChangeTime.Seconds = 0;
        }


        public WELVINIAProgramSetting(byte[] byeOfPack)
        {
            this.UnPack(byeOfPack, 0);
        }

        public WELVINIAProgramSetting(WELVINIASettingBaseClass setting)
        {
            this.setting = setting;
        }

        /// <summary>
        /// Layout: 4-byte size, change time h/m/s (3), program count (1), each program's own
        /// packing, weekly program IDs (7), type and program ID per schedule (2 each), holiday
        /// length (4) and serialized holidays. Then a pad byte if the length is odd, the checksum,
        /// and the 2-byte device ID.
        /// </summary>
        public override byte[] Pack()
        {
            if (!this.Validate())
                throw new ArgumentException();

            var result = new List<byte>();

            var outputContent = new List<byte>();

            try
            {
                // pom
                byte[] dateSwitchingTimePOM = {
                        Convert.ToByte(this.ProgramChangeTime.Hours),
                        Convert.ToByte(this.ProgramChangeTime.Minutes),
                        Convert.ToByte(this.ProgramChangeTime.Seconds),
                    };

                // write pom data
                result.AddRange(dateSwitchingTimePOM);

                // Only IDs 1 to 24 are packed; the ID 0 placeholder that UnPack inserts is left
                // out.
                var usedPrograms = this.Programs.Where(p => p.ID > 0 && p.ID <= 24).ToList();

                result.Add(Convert.ToByte(usedPrograms.Count));

                for (int i = 0; i < usedPrograms.Count; i++)
                {
                    result.AddRange(usedPrograms[i].Pack());
                }

                foreach (int weekSche in this.WeeklySchedules)
                {
                    // Convert.ToByte throws OverflowException for IDs below 0 or above 255.
                    result.Add(Convert.ToByte(weekSche));
                }

                byte assignedTypeScheduleInByte;
                byte assignedProfileNumber;
                foreach (var scheduleObj in this.Schedules)
                {
                    // The type byte comes from the highest-priority schedule of the day, using the
                    // codes that UnPack's switch expects.
                    assignedTypeScheduleInByte = this.ConvertScheduleToTypeInByte(scheduleObj.HighestPriority);

                    if (scheduleObj.Program != null)
                    {
                        assignedProfileNumber = Convert.ToByte(scheduleObj.Program.ID);
                    }
                    else
                    {
                        assignedProfileNumber = 0;
                    }

                    result.Add(assignedTypeScheduleInByte);
                    result.Add(assignedProfileNumber);
                }

                var holidaySchedule = SerializationService.SerializeToStream(this.HolidayScheduleDatas);
                int lenOfHoliday = (int)holidaySchedule.Length;
                // The holiday length counts its own 4-byte field; UnPack subtracts 4 again.
                result.AddRange(ByteConverter.ConvertInt32ToByteArray(lenOfHoliday + 4)); // +4 => because of including data length
                result.AddRange(holidaySchedule.ToArray());

                // The size prefix covers everything except the holiday payload, including the
                // holiday length field. Example: 1000 bytes in result with 200 of holiday data
                // gives 800.
                var programSize = ByteConverter.ConvertInt32ToByteArray(result.Count - lenOfHoliday);
                outputContent.AddRange(programSize);

                outputContent.AddRange(result);

                // Write program checksum
                // Step1: get the device ID
                var drmIDNum = DeviceFactory.CreateDevice().ID;

                // Step2: Create the data frame for the checksum
                var dataFrame3 = CheckSumGenerator.CreateData4DRMChecksum(outputContent.ToArray(), drmIDNum);

                // Step3: pad odd-length data with 0x00
                if (outputContent.Count % 2 != 0)
                    outputContent.Add(0x00);

                // Step4: Calculate the checksum
                outputContent.AddRange(CheckSumGenerator.CalculateCheckSum(dataFrame3));

                // Step5: Attach the 2-bytes DRM device ID
                outputContent.AddRange(ByteConverter.ConvertInt16ToByteArray(drmIDNum));
            }
            catch (System.Exception)
            {
                // build byte is error => throw exception
                throw;
            }

            // Pack builds a new checksum and device ID each call, so the same settings on another
            // device give different bytes and a different change-tracking hash.
            this.sizeOfPackedData = outputContent.Count;
            return outputContent.ToArray();
        }

        public override void UnPack(byte[] byteOfPack, int dataSize)
        { 
            // Shorter frames throw InvalidDataException.
            if (byteOfPack.Length > 26310)
            {
                try
                {
                    bool isChecksumValid = false;
                    try
                    {
                        var drmDeviceID = DeviceFactory.CreateDevice().ID;
                        // The last two bytes hold the device ID. A frame for another device type
                        // throws InvalidUnitTypeException before the checksum is checked.
                        var checksum = ByteConverter.ConvertByteArrayToInt16(new[] { byteOfPack[byteOfPack.Length - 2], byteOfPack[byteOfPack.Length - 1] });
                        if (drmDeviceID != checksum)
                            throw new Domain.Exception.InvalidUnitTypeException("");

                        // normalized data input if its length is ODD
                        byte[] dataInput;
                        if (byteOfPack.Length % 2 != 0)
                            dataInput = CheckSumGenerator.NormalizeDataWithChecksum(byteOfPack, byteOfPack.Length - 4);
                        else
                            dataInput = byteOfPack;


                        isChecksumValid = CheckSumGenerator.CheckCheckSum(dataInput);
                    }
                    catch (System.Exception)
                    {
                        throw;
                    }

                    if (isChecksumValid)
                    {
                        // convert data to byte array
                        MemoryStream mem = new MemoryStream();
                        try
                        {
                            // The 4 trailing bytes (checksum and device ID) are left out of the
                            // parse stream.
                            mem.Write(byteOfPack, 0, byteOfPack.Length - 4);
                            mem.Position = 0;
                            BinaryReader binReader = new BinaryReader(mem);
                            // Skips the 4-byte size prefix written by Pack.
                            binReader.ReadInt32();
                            this.ProgramChangeTime = new HourInDay();
                            this.ProgramChangeTime.Hours = Convert.ToInt32(binReader.ReadByte());
                            this.ProgramChangeTime.Minutes = Convert.ToInt32(binReader.ReadByte());
                            this.ProgramChangeTime.Seconds = Convert.ToInt32(binReader.ReadByte());

                            if (this.Programs == null)
                            {
                                this.Programs = new ObservableCollection<WELVINIAProgram>();
                            }
                            else
                            {
                                this.Programs.Clear();
                            }

                            long readPosition = 0;
                            int numberOfAudioSources = 0;

                            // get number of programs saved in this struct data input
                            var numberOfSavedPrograms = Convert.ToInt32(binReader.ReadByte());

                            // Starts from 24 defaults with IDs 1 to 24. Each saved program
                            // replaces the default with the same ID in place, and saved IDs
                            // outside 1 to 24 are dropped. So Programs always ends as the ID 0
                            // placeholder plus 24 entries in ID order, which is 25 and matches
                            // Validate's limit.
                            var backupProgramAray = this.GenerateProgramsWithSetting();

                            // insert default program as first
                            this.Programs.Add(new WELVINIAProgram()
                            {
                                Name = "プログラムなし", // hard code for generic for any languages
                                ID = 0
                            });

                            // Each program record is 17 bytes, a 2-byte audio source count, then 9
                            // bytes per source. The count is peeked and the position rewound.
                            // Example: 3 sources gives 19 + 27 = 46 bytes.
                            for (int i = 1; i <= numberOfSavedPrograms; i++)
                            {
                                readPosition = mem.Position;
                                binReader.ReadBytes(17);
                                numberOfAudioSources = ByteConverter.ConvertByteArrayToInt16(binReader.ReadBytes(2));
                                // calculate size of this data
                                int sizeOfData = 19 + numberOfAudioSources * 9;
                                // reset position to read again
                                mem.Position = readPosition;
                                var dataBytes = binReader.ReadBytes(sizeOfData);


                                var result = new WELVINIAProgram();
                                result.UnPack(dataBytes, 0);

                                // need to update to avoid out of index exception
                                var index = 0;
                                var updateProgram = backupProgramAray.Where(p => p.ID == result.ID).FirstOrDefault();
                                if (updateProgram != null)
                                {
                                    index = backupProgramAray.IndexOf(updateProgram);
                                    backupProgramAray.Remove(updateProgram);
                                    backupProgramAray.Insert(index, result);
                                }
                            }

                            foreach (var backupProgram in backupProgramAray)
                            {
                                this.Programs.Add(backupProgram);
                            }

                            if (this.WeeklySchedules == null)
                            {
                                this.WeeklySchedules = new ObservableCollection<int>();
                            }
                            else
                            {
                                this.WeeklySchedules.Clear();
                            }

                            // get saved week schedule
                            for (int i = 0; i < 7; i++)
                            {
                                // Exactly seven bytes, Sunday first, the order
                                // GetWeeklyProgramByDay indexes.
                                this.WeeklySchedules.Add(Convert.ToInt32(binReader.ReadByte()));
                            }

                            // read schedule for each day
                            var dayScheduleBytes = binReader.ReadBytes(26298);

                            // The day-schedule block is read before this, so its fixed size must
                            // match what Pack wrote for the offsets here to line up.
                            int lenOfHlidayData = ByteConverter.ConvertByteArrayToInt32(binReader.ReadBytes(4));
                            lenOfHlidayData -= 4; // mean actual len not include header

                            using (MemoryStream holidayMem = new MemoryStream())
                            {
                                holidayMem.Write(binReader.ReadBytes(lenOfHlidayData), 0, lenOfHlidayData);

                                holidayMem.Position = 0;
                                // An empty holiday payload leaves HolidayScheduleDatas as it was,
                                // possibly null.
                                if (holidayMem.Length > 0)
                                {
                                    this.HolidayScheduleDatas = (HolidayScheduleData)SerializationService.DeserializeFromStream(holidayMem);
                                }
                            }

                            if (this.HolidayScheduleDatas != null)
                            {
                                // Links each holiday to the Program object with the same ID in the
                                // rebuilt list. Holidays with an unknown ID keep their previous
                                // Program.
                                foreach (var holiday in this.HolidayScheduleDatas.HolidaySchedules)
                                {
                                    var assignedProgramInThisDay = this.Programs.FirstOrDefault((s) => s.ID == holiday.ProgramID);
                                    if (assignedProgramInThisDay != null)
                                    {
                                        holiday.Program = assignedProgramInThisDay;
                                    }
                                }
                            }

                            if (this.Schedules == null)
                            {
                                Schedules = new ObservableCollection<WELVINIAScheduleModel>();
                            }
                            else
                            {
                                Schedules.Clear();
                            }

                            int assignedProgramID = 0;
                            byte holidayType = 0x00;

                            // create relationship between holidays and schedules
                            using (MemoryStream schedule = new MemoryStream())
                            {
                                schedule.Write(dayScheduleBytes, 0, dayScheduleBytes.Length);
                                schedule.Position = 0;

                                BinaryReader binTmpReader = new BinaryReader(schedule);
                                // read schedule for each day
                                var tempDate = DateTimeConstant.StartDate;
                                // One entry per day from StartDate through EndDate inclusive, two
                                // bytes each: type, then program ID.
                                while (tempDate <= DateTimeConstant.EndDate)
                                {
                                    WELVINIAScheduleModel dayScheduleObject = new WeeklySchedule() { Date = tempDate };

                                    // Weekly program by day of week is the default, which the
                                    // cases below may override.
                                    dayScheduleObject.Program = GetWeeklyProgramByDay(tempDate.DayOfWeek);

                                    // Days before today are disabled; today and later stay
                                    // enabled.
                                    dayScheduleObject.Enable = (DateTime.Today - tempDate).Days > 0 ? false : true;

                                    holidayType = binTmpReader.ReadByte(); // type

                                    assignedProgramID = Convert.ToInt32(binTmpReader.ReadByte());


                                    HolidaySchedule holidayInThisDay = null;
                                    if (this.HolidayScheduleDatas != null)
                                    {
                                        // Matches a range holiday covering the date or a single
                                        // holiday on exactly that date; the first match wins. The
                                        // stored entry is cloned before ProgramID and program are
                                        // set below.
                                        var holiday = this.HolidayScheduleDatas.HolidaySchedules.Where((d) =>
                                        (d is DateRangeHolidaySchedule
                                        && tempDate >= (d as DateRangeHolidaySchedule).StartDate
                                        && tempDate <= (d as DateRangeHolidaySchedule).EndDate)
                                        || ((d is DateRangeHolidaySchedule == false)
                                           && d.Date == tempDate)
                                        ).FirstOrDefault();

                                        if (holiday != null)
                                        {
                                            holidayInThisDay = holiday.Clone() as HolidaySchedule;
                                        }
                                    }


                                    // Codes follow ConvertScheduleToTypeInByte: 3 holiday, 1
                                    // yearly, 2 weekly, 0 other. Any other byte throws
                                    // InvalidDataException.
                                    switch (holidayType)
                                    {
                                        // special schedule: it is a holiday
                                        case 0x03:
                                            {
                                                // A holiday day needs a matching holiday entry with
                                                // the same program ID, and that program must exist;
                                                // otherwise InvalidDataException.
                                                if (holidayInThisDay == null)
                                                {
                                                    throw new Exception.InvalidDataException("");
                                                }
                                                else
                                                {
                                                    if (holidayInThisDay.ProgramID != assignedProgramID)
                                                    {
                                                        throw new Exception.InvalidDataException("");
                                                    }
                                                    else
                                                    {
                                                        holidayInThisDay.ProgramID = assignedProgramID;
                                                        var newSp = this.Programs.FirstOrDefault(s => s.ID == assignedProgramID);
                                                        if (newSp == null)
                                                        {
                                                            throw new Exception.InvalidDataException("");
                                                        }
                                                        else
                                                        {
                                                            holidayInThisDay.program = newSp;

                                                            // A range holiday becomes a single-day entry dated
                                                            // today in the loop; a single holiday keeps its own
                                                            // Date.
                                                            if (holidayInThisDay is DateRangeHolidaySchedule)
                                                            {
                                                                var dateTmpModel = new HolidaySchedule()
                                                                {
                                                                    Description = holidayInThisDay.Description,
                                                                    Date = tempDate,
                                                                    EffectingYear = holidayInThisDay.EffectingYear,
                                                                    HolidayScheduleType = holidayInThisDay.HolidayScheduleType,
                                                                    Program = holidayInThisDay.Program,
                                                                };

                                                                dayScheduleObject.UpdateSchedule(dateTmpModel);
                                                            }
                                                            else
                                                            {
                                                                var dateTmpModel = new HolidaySchedule()
                                                                {
                                                                    Description = holidayInThisDay.Description,
                                                                    Date = holidayInThisDay.Date,
                                                                    EffectingYear = holidayInThisDay.EffectingYear,
                                                                    HolidayScheduleType = holidayInThisDay.HolidayScheduleType,
                                                                    Program = holidayInThisDay.Program,
                                                                };

                                                                dayScheduleObject.UpdateSchedule(dateTmpModel);
                                                            }
                                                        }
                                                    }
                                                }

                                                break;
                                            }
                                        // fixed date schedule
                                        case 0x01:
                                            {
                                                // The program must exist in Programs, or
                                                // InvalidDataException.
                                                var programSchedule = ScheduleFactory.CreateSchedule(holidayType);
                                                var newSp = this.Programs.FirstOrDefault(s => s.ID == assignedProgramID);
                                                if (newSp == null)
                                                {
                                                    throw new Exception.InvalidDataException("");
                                                }

                                                programSchedule.program = newSp;

                                                // A holiday on the same date is applied before the
                                                // yearly schedule. Its program may resolve to null
                                                // when its ID is not in Programs.
                                                if (holidayInThisDay != null) // => user uses the same date
                                                {
                                                    holidayInThisDay.program = this.Programs.FirstOrDefault(s => s.ID == holidayInThisDay.ProgramID);
                                                    dayScheduleObject.UpdateSchedule(holidayInThisDay); // => holiday
                                                }

                                                programSchedule.Date = tempDate;

                                                dayScheduleObject.UpdateSchedule(programSchedule);
                                                break;
                                            }
                                        // weekly schedule
                                        case 0x00:
                                        // Weekly and type-0 days keep the weekly default set
                                        // above; the stored program ID byte is not used.
                                        case 0x02:
                                            {
                                                break;
                                            }
                                        default:
                                            {
                                                throw new Exception.InvalidDataException("");
                                            }
                                    }

                                    // add into list
                                    this.Schedules.Add(dayScheduleObject);
                                    tempDate = tempDate.AddDays(1); // move next day
                                }
                            }
                        }
                        finally
                        {
                            // The stream is disposed even when a check above throws.
                            mem.Dispose();
                        }
                    }
                    else
                    {
                        throw new Exception.InvalidChecksumException("");
                    }
                }
                catch (System.Exception)
                {
                    throw;
                }
            }
            else
            {
                throw new Exception.InvalidDataException("");
            }
        }


        /// <summary>
        /// Get the weekly program by following day input
        /// </summary>
        /// <param name="day">day input</param>
        /// <returns>program object</returns>
        private WELVINIAProgram GetWeeklyProgramByDay(DayOfWeek day)
        {
            WELVINIAProgram weeklyProgram = null;
            int programID = -1;
            // Returns null when WeeklySchedules is not exactly 7 entries, Programs is null, or no
            // program has the stored ID. Index 0 is Sunday, matching the DayOfWeek numbering.
            if (this.WeeklySchedules != null && this.WeeklySchedules.Count == 7 && this.Programs != null)
            {
                switch ((int)day)
                {
                    case (int)DayOfWeek.Sunday:
                        {
                            programID = this.WeeklySchedules[0];
                            break;
                        }
                    case (int)DayOfWeek.Monday:
                        {
                            programID = this.WeeklySchedules[1];
                            break;
                        }
                    case (int)DayOfWeek.Tuesday:
                        {
                            programID = this.WeeklySchedules[2];
                            break;
                        }
                    case (int)DayOfWeek.Wednesday:
                        {
                            programID = this.WeeklySchedules[3];
                            break;
                        }
                    case (int)DayOfWeek.Thursday:
                        {
                            programID = this.WeeklySchedules[4];
                            break;
                        }
                    case (int)DayOfWeek.Friday:
                        {
                            programID = this.WeeklySchedules[5];
                            break;
                        }
                    case (int)DayOfWeek.Saturday:
                        {
                            programID = this.WeeklySchedules[6];
                            break;
                        }
                }
            }

            if (programID != -1)
                weeklyProgram = this.Programs.Where(p => p.ID == programID).FirstOrDefault();
            else
                weeklyProgram = null;

            return weeklyProgram;
        }

        /// <summary>
        /// The limit of 25 allows the ID 0 placeholder plus 24 programs.
        /// </summary>
        public override bool Validate()
        {
            // Programs != 0 & <= 25, Schedules != 0, 
            // WeeklySchedules = 7, HolidaySchedules != null
            if ((this.Programs == null
                || this.Schedules == null
                || this.WeeklySchedules == null)
                || (this.Programs.Count == 0 || this.Programs.Count > 25)
                || (this.Schedules.Count == 0)
                || (this.WeeklySchedules.Count != 7)
                || this.HolidayScheduleDatas == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Must run only after Validate() passes; it reads Programs and HolidayScheduleDatas
        /// without null checks. On the first name over its Shift_JIS byte limit it shows a dialog
        /// and returns ErrInvalidStringLength.
        /// </summary>
        public override ValidationResult Validate(string message)
        {
            // Programs Name <= 16 bytes (shift_jis)
            for (int i = 0; i < this.Programs.Count; i++)
            {
                if (StringValidation.ValidateStringLengthInByte(
                    this.Programs[i].Name,
                    Encoding.GetEncoding("shift_jis"),
                    16).Code != ErrorCode.Success)
                {
                    CustomMessageBox.ShowDialog(Resources.Properties.Resources.ErrorCodeInvalidStringLength);
                    return new ValidationResult() { Code = ErrorCode.ErrInvalidStringLength };
                }
            }

            // HolidaySchedules Name: <= 32 bytes (shift_jis)
            for (int i = 0; i < this.HolidayScheduleDatas.HolidaySchedules.Count; i++)
            {
                if (StringValidation.ValidateStringLengthInByte(
                    this.HolidayScheduleDatas.HolidaySchedules[i].Description,
                    Encoding.GetEncoding("shift_jis"),
                    32).Code != ErrorCode.Success)
                {
                    CustomMessageBox.ShowDialog(Resources.Properties.Resources.ErrorCodeInvalidStringLength);
                    return new ValidationResult() { Code = ErrorCode.ErrInvalidStringLength };
                }
            }

            return new ValidationResult() { Code = ErrorCode.Success };
        }

        /// <summary>
        /// convert schedule type in byte
        /// </summary>
        /// <param name="schedule">schedule object input</param>
        /// <returns>byte value identified schedule type</returns>
        private byte ConvertScheduleToTypeInByte(WELVINIAScheduleModel schedule)
        {
            // These codes are the type bytes UnPack reads back.
            if (schedule is WeeklySchedule)
            {
                return 0x02;
            }
            else if (schedule is YearlySchedule)
            {
                return 0x01;
            }
            else if (schedule is HolidaySchedule)
            {
                return 0x03;
            }

            return 0x00;
        }

        /// <summary>
        /// Writes the sections in order: change time, program list, program contents, weekly,
        /// yearly and holiday. Throws ArgumentException when Validate fails.
        /// </summary>
        public string PackCSV(byte deviceID)
        {
            // double check => in case user import csv and export immediately
            if (this.Validate())
            {
                var tmp = "";
                var tmp2 = "";
                tmp += "[日付変更時刻]" + Environment.NewLine;
                tmp += "日付変更時刻,";
                // Day change time
                tmp += ProgramChangeTime.ToString() + Environment.NewLine;

                // list of program 
                tmp += "[プログラム一覧]" + Environment.NewLine;
                tmp += "プログラム番号,プログラム名称" + Environment.NewLine;
                WELVINIAProgram actualProgram;
                // Index 0 is skipped because UnPack puts the ID 0 placeholder there.
                for (int i = 1; i < this.Programs.Count; i++)
                {
                    actualProgram = this.Programs[i];
                    tmp2 = string.Format("{0},{1}{2}",
                       actualProgram.IDStr,
                       actualProgram.Name,
                       Environment.NewLine);

                    tmp += tmp2;
                }

                // program content
                string playAudioSource = "";
                string controlExternalOutput = "";
                string volumeControl = "";
                string controlOtherWELVINIA = "";

                string outputVolume = "";
                string songFile = "";
                string songName = "";
                string duration = "";

                for (int i = 1; i < this.Programs.Count; i++)
                {
                    actualProgram = this.Programs[i];
                    // The section header numbers programs by list position, not by ID.
                    tmp2 = string.Format("[プログラム{0} - {1} - プログラム内容]", i, actualProgram.Name);
                    tmp += tmp2 + Environment.NewLine;
                    tmp += "開始時刻,終了時刻,音源データ再生,制御出力,出力音量,シリアル通信再生,制御先名称,音源データ,音源名称,再生時間,出力音量" + Environment.NewLine;

                    foreach (var setting in actualProgram.Settings)
                    {
                        // get type of each program
                        playAudioSource = ((setting is PlayAudioSourceScheduleTimeline) ? "●" : "");
                        controlExternalOutput = ((setting is ControlExternalOutputScheduleTimeline) ? "●" : "");
                        volumeControl = ((setting is VolumeControlScheduleTimeline) ? "●" : "");
                        controlOtherWELVINIA = ((setting is ControlOtherWELVINIAScheduleTimeline) ? "●" : "");

                        foreach (var timeline in setting.Timelines)
                        {
                            outputVolume = "";
                            songFile = "";
                            songName = "";
                            duration = "";

                            if (timeline is TimeBlockModelPlayAudioSource && (timeline as TimeBlockModelPlayAudioSource).AudioSource != null)
                            {
                                 songFile = (timeline as TimeBlockModelWithAudioSource).AudioSource.IDStr;
                                 songName = (timeline as TimeBlockModelWithAudioSource).AudioSource.Name;
                                duration = StringConverter.GetDurationString(
                                    (timeline as TimeBlockModelWithAudioSource).AudioSource.Duration);
                            }

                            if (timeline is TimeBlockModelControlOtherWELVINIA && (timeline as TimeBlockModelWithAudioSource).AudioSource != null)
                            {
                                songFile = (timeline as TimeBlockModelWithAudioSource).AudioSource.IDStr;
                            }

                            if (timeline is TimelineBlockModelVolumeControl)
                            {
                                // Volume codes 1 to 4 map to -5, -10, -20 and -30 dB; any other
                                // code leaves the column blank.
                                switch ((timeline as TimelineBlockModelVolumeControl).Volume)
                                {
                                    case 0x01:
                                        {
                                            outputVolume = "-5dB";
                                            break;
                                        }
                                    case 0x02:
                                        {
                                            outputVolume = "-10dB";
                                            break;
                                        }
                                    case 0x03:
                                        {
                                            outputVolume = "-20dB";
                                            break;
                                        }
                                    case 0x04:
                                        {
                                            outputVolume = "-30dB";
                                            break;
                                        }
                                    default:
                                        {
                                            outputVolume = "";
                                            break;
                                        }
                                }
                            }

                            // Eleven columns match the header above; timeline.Name fills the
                            // control target column. The first output volume column gets the
                            // volume-control marker and the last gets the dB label.
                            tmp2 = string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9},{10},{11}",
                                timeline.Start.ToString(),
                                (timeline.End != null ? timeline.End.ToString() : ""),
                                playAudioSource,
                                controlExternalOutput,
                                volumeControl,
                                controlOtherWELVINIA,
                                timeline.Name, songFile,songName , duration, outputVolume, Environment.NewLine);
                            tmp += tmp2;
                        }
                    }
                }

                tmp += "[週間スケジュール]" + Environment.NewLine;
                tmp += "曜日,プログラム番号,プログラム名称" + Environment.NewLine;

                // weekly schedules
                List<string> weeklySchedule = new List<string>() { "日", "月", "火", "水", "木", "金", "土" };
                WELVINIAProgram weeklyProgram;
                for (int index = 0; index < 7; index++)
                {
                    weeklyProgram = this.Programs
                        .Where(w => w.ID == Convert.ToByte(this.WeeklySchedules[index]))
                        .FirstOrDefault();

                    if (weeklyProgram != null)
                        tmp2 = string.Format("{0},{1},{2}{3}",
                        weeklySchedule[index],
                        weeklyProgram.IDStr,
                        weeklyProgram.Name,
                        Environment.NewLine);
                    else
                        tmp2 = string.Format("{0},{1},{2}{3}",
                    weeklySchedule[index],
                    "",
                    "",
                        Environment.NewLine);

                    tmp += tmp2;
                }

                tmp += "[年間スケジュール]" + Environment.NewLine;
                tmp += "年月日,曜日,週間,祝日,年間,プログラム番号,プログラム名称" + Environment.NewLine;

                // this year schedules
                var schedulesInYear = this.Schedules
                    .Where(s => s.Date >= new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day))
                    .ToList();

                string yearlyScheduleType = "";
                string weeklyScheduleType = "";
                string holidayScheduleType = "";

                WELVINIAScheduleModel tmpScheduleModel;
                foreach (var schedule in schedulesInYear)
                {
                    tmpScheduleModel = schedule.HighestPriority;

                    // yearly schedule exists or not
                    yearlyScheduleType = (tmpScheduleModel is YearlySchedule ? "●" : "");
                    weeklyScheduleType = (tmpScheduleModel is WeeklySchedule ? "●" : "");
                    holidayScheduleType = (tmpScheduleModel is HolidaySchedule ? "●" : "");

                    tmp2 = string.Format("{0},{1},{2},{3},{4},{5},{6}{7}",
                        tmpScheduleModel.Date.ToString("yyyy/MM/dd"),
                        weeklySchedule[(int)tmpScheduleModel.Date.DayOfWeek],
                       weeklyScheduleType,
                       holidayScheduleType,
                       yearlyScheduleType,
                        tmpScheduleModel.Program != null ? tmpScheduleModel.Program.IDStr : "",
                        tmpScheduleModel.Program != null ? tmpScheduleModel.Program.Name : "",
                        Environment.NewLine);

                    tmp += tmp2;
                }

                // holiday schedule
                tmp += "[祝日スケジュール]" + Environment.NewLine;
                tmp += "年月日(開始日),年月日(終了日),祝日名称,種別,適用年,プログラム番号,プログラム名称" + Environment.NewLine;

                var startDate = "";
                var endDate = "";
                var holidaySpecialType = "";
                var holidayApplyYear = "";
                WELVINIAProgram p;
                foreach (var holiday in this.HolidayScheduleDatas.HolidaySchedules.OrderBy(s => s.Date).ToList())
                {
                    holidaySpecialType = "";
                    holidayApplyYear = "";

                    // Range holidays get a start and an end date; others get one date and a blank
                    // end. The type checks after this overwrite the label when they match.
                    if (holiday is DateRangeHolidaySchedule)
                    {
                        startDate = (holiday as DateRangeHolidaySchedule).StartDate.ToString("yyyy/MM/dd");
                        endDate = (holiday as DateRangeHolidaySchedule).EndDate.ToString("yyyy/MM/dd");
                        holidaySpecialType = "期間指定";
                    }
                    else
                    {
                        startDate = holiday.Date.ToString("yyyy/MM/dd");
                        endDate = "";
                    }

                    if (holiday is FixedDateSingleDayHolidaySchedule)
                    {
                        holidaySpecialType = "固定日指定";
                    }

                    if (holiday is FixedDayOfWeekSingleDayHoliday)
                    {
                        holidaySpecialType = "曜日指定";
                    }

                    // EffectingYear 0 means a single year, 1 means every year; any other value is
                    // left blank.
                    switch (holiday.EffectingYear)
                    {
                        case 0x00:
                            {
                                holidayApplyYear = "単年";
                                break;
                            }
                        case 0x01:
                            {
                                holidayApplyYear = "毎年";
                                break;
                            }
                        default:
                            {
                                holidayApplyYear = "";
                                break;
                            }
                    }

                    // Program ID 0 is the placeholder and is exported as blank.
                    if (holiday.Program != null && holiday.Program.ID != 0)
                        p = holiday.Program;
                    else
                        p = null;

                    tmp2 = string.Format("{0},{1},{2},{3},{4},{5},{6}{7}",
                        startDate,
                        endDate,
                        holiday.Description,
                        holidaySpecialType,
                        holidayApplyYear,
                        p != null ? p.IDStr : "",
                      p != null ? p.Name : "",
                        Environment.NewLine);

                    tmp += tmp2;
                }


                return tmp;
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public void UnPackCSV(string csvString)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// generate temporary program as default program
        /// </summary>
        /// <returns></returns>
        private List<WELVINIAProgram> GenerateProgramsWithSetting()
        {
            // generate default setting for program list
            var tmpProgram = new List<WELVINIAProgram>();

            // Builds IDs 1 to 24, each named with the resource prefix plus its number and given a
            // fresh setting.
            for (byte i = 1; i < 25; i++)
            {
                var tmpP = new WELVINIAProgram();
                tmpP.ID = i;
                tmpP.Name = Resources.Properties.Resources.Program + i;
                tmpP.Settings = new List<ScheduleTimeline>();

                tmpP.CreateNewSetting();

                tmpProgram.Add(tmpP);
            }

            return tmpProgram;
        }

        #region Implementation of IChangeTracking

        public void AcceptChanges()
        {
            // Pack throws on an invalid setting, so AcceptChanges and IsChanged both throw until
            // Validate passes.
            this.originData = Security.GetHashString(this.Pack());
        }

        public bool IsChanged
        {
            get
            {
                // pack current byte
                var currentData = Security.GetHashString(this.Pack());
                if (currentData != this.originData)
                    return true;

                return false;
            }
        }
        #endregion
    }
}
