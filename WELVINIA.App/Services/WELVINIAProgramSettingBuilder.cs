/*
 * Builds a default program setting and reads or writes holiday schedule data through a
 * caller-supplied IFormatter. The parameterless constructor fills Setting with a program list, one
 * schedule per day over a fixed range, and seven weekly slots. The program list is a no-program
 * entry followed by 24 numbered programs, and every schedule points at that no-program entry.
 * CreatePrograms must run before CreateSchedules, because CreateSchedules reads the programs field
 * that CreatePrograms fills. The static generators return separate 24-program lists without the
 * no-program entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using WELVINIA.Controls.WELVINIASchedule.Control;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Resources.Properties;

namespace WELVINIA.App.Services
{
    public class WELVINIAProgramSettingBuilder
    {
        #region Property
        public WELVINIAProgramSetting Setting { get; set; }
        #endregion

        #region Builder
        /// <summary>
        /// Setting is always null in a new instance, so a fresh WELVINIAProgramSetting is created.
        /// The three calls keep this order because CreateSchedules indexes programs.
        /// </summary>
        public WELVINIAProgramSettingBuilder()
        {
            if (Setting == null) Setting = new WELVINIAProgramSetting();

            Setting.Programs = CreatePrograms();
            Setting.Schedules = CreateSchedules();
            Setting.WeeklySchedules = CreateWeeklySchedules();
        }

        /// <summary>
        /// FileMode.Create replaces any existing file. The current HolidaySchedules list is wrapped
        /// in a HolidayScheduleData before it is serialized.
        /// </summary>
        public void SerializeHolidayScheduleData(String fileName, IFormatter formatter)
        {
            var holidayScheduleList = new HolidayScheduleData(HolidaySchedules);
            var stream = new FileStream(fileName, FileMode.Create); ;
            formatter.Serialize(stream, holidayScheduleList);
            stream.Close();
        }

        /// <summary>
        /// Writes whatever object graph the formatter accepts, overwriting fileName.
        /// </summary>
        public void SerializeHolidayScheduleData(object t, String fileName, IFormatter formatter)
        {
            var stream = new FileStream(fileName, FileMode.Create); ;
            formatter.Serialize(stream, t);
            stream.Close();
        }

        /// <summary>
        /// FileMode.Open throws if the file is missing. The cast throws InvalidCastException when
        /// the stored root object is another type. The using block closes the stream once the
        /// result is taken; the next two methods work the same way.
        /// </summary>
        public HolidayScheduleData DeserializeHolidayScheduleData(String fileName, IFormatter formatter)
        {
            using (var stream = new FileStream(fileName, FileMode.Open))
            {
                var holidaySchedules = (HolidayScheduleData)formatter.Deserialize(stream);
                return holidaySchedules;
            }
        }

        public FixedDateSingleDayHolidaySchedule DeserializeFixedDateHolidaySchedule(String fileName, IFormatter formatter)
        {
            using (var stream = new FileStream(fileName, FileMode.Open))
            {
                var holidaySchedules = (FixedDateSingleDayHolidaySchedule)formatter.Deserialize(stream);
                return holidaySchedules;
            }
        }

        public DateRangeHolidaySchedule DeserializeRangeDateHolidaySchedule(String fileName, IFormatter formatter)
        {
            using (var stream = new FileStream(fileName, FileMode.Open))
            {
                var holidaySchedules = (DateRangeHolidaySchedule)formatter.Deserialize(stream);
                return holidaySchedules;
            }
        }

        public FixedDayOfWeekSingleDayHoliday DeserializeFixedDateOfWeek(String fileName, IFormatter formatter)
        {
            using (var stream = new FileStream(fileName, FileMode.Open))
            {
                var holidaySchedules = (FixedDayOfWeekSingleDayHoliday)formatter.Deserialize(stream);
                return holidaySchedules;
            }
        }

        /// <summary>
        /// Untyped variant of the reads above; the caller must cast the result.
        /// </summary>
        public object DeserializeObject(String fileName, IFormatter formatter)
        {
            using (var stream = new FileStream(fileName, FileMode.Open))
            {
                var holidaySchedules = formatter.Deserialize(stream);
                return holidaySchedules;
            }
        }

        /// <summary>
        /// Ignores filename and leaves Setting null, because none of the Create methods run.
        /// </summary>
        public WELVINIAProgramSettingBuilder(String filename)
        {
        }

        DateTimeUtil datetimeutil = new DateTimeUtil();
        /// <summary>
        /// StartTime and EndTime bound the loop in CreateSchedules, and both ends are included.
        /// </summary>
        DateTime StartTime = new DateTime(2015, 1, 1);
        DateTime EndTime = new DateTime(2050, 12, 31);

        public List<HolidaySchedule> HolidaySchedules { get; set; }
        private List<WELVINIAProgram> programs;
        /// <summary>
        /// Replaces the programs field on each call. Index 0 holds NO_PRGRAM and IDs 1 to 24
        /// follow, so list index equals ID. Each name appends the ID to Resources.Program; for
        /// example, ID 7 gets the resource text followed by 7.
        /// </summary>
        public ObservableCollection<WELVINIAProgram> CreatePrograms()
        {
            programs = new List<WELVINIAProgram>();
            programs.Add(Constant.NO_PRGRAM);
            for (byte id = 1; id < 25; id++)
            {
                var program = new WELVINIAProgram();
                program.ID = id;
                program.Name = Resources.Program + id;
                // Settings gets an empty list before CreateNewSetting runs on the program.
                program.Settings = new List<ScheduleTimeline>();

                program.CreateNewSetting();

                programs.Add(program);
            }

            return new ObservableCollection<WELVINIAProgram>(programs);
        }
        /// <summary>
        /// Adds one WeeklySchedule per day. Days before today are disabled and today onward is
        /// enabled. Every schedule references the same programs[0] instance, so programs must
        /// already be filled.
        /// </summary>
        public ObservableCollection<WELVINIAScheduleModel> CreateSchedules()
        {
            ObservableCollection<WELVINIAScheduleModel> schedules = new ObservableCollection<WELVINIAScheduleModel>();

            var now = DateTime.Today;

            for (var start = StartTime; start <= EndTime; start = start.AddDays(1))
            {
                bool isEnable;
                if (start < now) isEnable = false;
                else isEnable = true;
                schedules.Add(new WeeklySchedule { Date = start, Program = programs[0], Enable = isEnable });
            }
            return schedules;
        }

        /// <summary>
        /// Returns seven zero entries, one per weekday slot.
        /// </summary>
        public ObservableCollection<int> CreateWeeklySchedules()
        {
            ObservableCollection<int> weeklySchedules = new ObservableCollection<int>();
            for (int i = 0; i < 7; i++)
            {
                weeklySchedules.Add(0);
            }

            return weeklySchedules;
        }

        /// <summary>
        /// Runs the same loop as CreatePrograms but omits the placeholder, so list index is ID
        /// minus one. The programs field is left untouched.
        /// </summary>
        public static List<WELVINIAProgram> GenerateProgramsWithSetting()
        {
            var programs = new List<WELVINIAProgram>();
            for (byte id = 1; id < 25; id++)
            {
                var program = new WELVINIAProgram();
                program.ID = id;
                program.Name = Resources.Program + id;
                program.Settings = new List<ScheduleTimeline>();


                program.CreateNewSetting();

                programs.Add(program);
            }

            return programs;
        }

        /// <summary>
        /// Uses the two-argument constructor and neither assigns Settings nor calls
        /// CreateNewSetting.
        /// </summary>
        public static List<WELVINIAProgram> GeneratePrograms()
        {
            var programs = new List<WELVINIAProgram>();
            for (byte id = 1; id < 25; id++)
            {
                var program = new WELVINIAProgram(id, Resources.Program + id);

                programs.Add(program);
            }

            return programs;
        }
        #endregion
    }
}
