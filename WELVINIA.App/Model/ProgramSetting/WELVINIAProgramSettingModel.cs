/*
 * Keeps one program setting whose per-day schedule list is addressed by day offsets from a fixed
 * start date, along with the holiday list, system settings and audio settings. The constructor
 * builds defaults and fills holidays from 2015 to 2050, each holiday using the weekly program. The
 * Set and Delete methods turn each date into an index with GetNumberDay and call UpdateSchedule or
 * a delete method on that day's entry. The networking methods send one authenticated device
 * session per call. Save and Load convert the setting to and from bytes on disk, and Load then
 * re-links audio sources to the timeline service's shared instances.
 */
#region using

using WELVINIA.App.Services;
using WELVINIA.App.Utilities;
using WELVINIA.App.ViewModel.ProgramSetting;
using WELVINIA.App.ViewModel.ProgramSetting.Program;
using WELVINIA.App.ViewModel.ProgramSetting.Schedule;
using WELVINIA.Controls.WELVINIASchedule.Control;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Utilities.Network;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

#endregion using

namespace WELVINIA.App.Model.ProgramSetting
{
    /// <summary>
    /// Shared state: setting is changed in place by every Set and Clear method and is replaced as a
    /// whole by DownloadSetting or the Setting setter, so callers holding the old reference will
    /// not see later changes.
    /// </summary>
    [Serializable]
    public class WELVINIAProgramSettingModel : IDMRNetwork
    {
        /// <summary>
        /// Day zero for every index into Setting.Schedules, because each method passes it to
        /// GetNumberDay with the target date; changing it moves every lookup.
        /// </summary>
        private DateTime StartTime = new DateTime(2015, 1, 1);

        private DateTime EndTime = new DateTime(2050, 12, 31);

        private DateTimeUtil datetimeutil = new DateTimeUtil();

        private WELVINIAProgramSetting setting;

        /// <summary>
        /// Assigned by the constructor, by SetHolidaySchedules, and by Load only when Load builds
        /// default holidays; SetScheduleDuration(schedules, false) reads it to skip holiday dates.
        /// </summary>
        public List<HolidaySchedule> HolidaySchedules;

        private WELVINIAProgramSettingBuilder builder;

        private ITimelineService service;

        /// <summary>
        /// Keyed by the concrete AudioSource type; Load looks up the runtime type of each stored
        /// source, then matches its Id within that list.
        /// </summary>
        private Dictionary<Type, List<AudioSource>> AudioSourceDictionary;

        /// <summary>
        /// Created once here and used only by LoadAudio to pick the file format; the networking
        /// methods create a new device on each call instead.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();

        /// <summary>
        /// The builder has to run first, because the holiday data is attached to builder.Setting.
        /// </summary>
        public WELVINIAProgramSettingModel()
        {
            service = TimelineServiceFactory.DefaultTimelineService();
            AudioSourceDictionary = service.GetAllAudioSources();

            builder = new WELVINIAProgramSettingBuilder();
            setting = builder.Setting;

            var holidaybuilder = new HolidayBuilder();
            var allholiday = holidaybuilder.BuildHolidaysForYears(2015, 2050);

            foreach (var holiday in allholiday)
            {
                // Every generated holiday starts with the weekly program constant until
                // SetHolidaySchedules supplies real ones.
                holiday.Program = Constant.WEEKLY_PRGRAM;
            }

            var holidaydata = new HolidayScheduleData(allholiday);
            setting.HolidayScheduleDatas = holidaydata;
            HolidaySchedules = holidaydata.HolidaySchedules;
        }

        /// <summary>
        /// Returns null rather than an empty list when the input is null or empty; otherwise it
        /// returns a list, possibly empty, of dates in the given month. A range contributes each of
        /// its days that falls in that month, starting from its StartDate and stepping one day at a
        /// time. A single holiday contributes its date with the time removed.
        /// </summary>
        public List<DateTime> GetListHolidaysByMonth(List<HolidaySchedule> holidayschedules, WELVINIAMonth month)
        {
            if (holidayschedules == null)
                return null;
            if (holidayschedules.Count == 0)
                return null;
            List<DateTime> result = new List<DateTime>();
            foreach (var item in holidayschedules)
            {
                if (item is DateRangeHolidaySchedule)
                {
                    // Months are compared as Year*12+Month so a range can cross a year boundary;
                    // for example, a range from 2020-12-28 to 2021-01-03 checked against January
                    // 2021 gives start 24252 <= 24253 and end 24253 >= 24253, and the day loop
                    // then keeps January 1 to 3.
                    if (((DateRangeHolidaySchedule)item).StartDate.Year * 12 + ((DateRangeHolidaySchedule)item).StartDate.Month <= month.Year * 12 + month.Month)
                            if (((DateRangeHolidaySchedule)item).EndDate.Year * 12 + ((DateRangeHolidaySchedule)item).EndDate.Month >= month.Year * 12 + month.Month)
                                    for (DateTime itemdate = ((DateRangeHolidaySchedule)item).StartDate; itemdate <= ((DateRangeHolidaySchedule)item).EndDate; itemdate = itemdate.AddDays(1))
                                    {
                                        if (itemdate.Month == month.Month && itemdate.Year == month.Year)
                                            result.Add(itemdate);
                                    }
                }
                else
                {
                    if (item.Date.Month == month.Month)
                        if (item.Date.Year == month.Year)
                            result.Add(item.Date.Date);
                }
            }
            return result;
        }

        #region Setting

        public WELVINIAProgramSetting Setting
        {
            get { return setting; }
            set { setting = value; }
        }

        public WELVINIASystemSetting SystemSetting { get; set; }

        public WELVINIAAudioSetting AudioSetting { get; set; }

        /// <summary>
        /// Replaces the holiday list in both the setting and the field, then writes every holiday
        /// whose Program is not null into the day schedule. Holidays whose Program is null stay in
        /// the list but do not change any day.
        /// </summary>
        internal void SetHolidaySchedules(List<HolidaySchedule> holidayschedules)
        {
            setting.HolidayScheduleDatas.HolidaySchedules = holidayschedules;
            HolidaySchedules = holidayschedules;
            int index = 0;
            foreach (var item in holidayschedules)
            {
                if (item.Program != null)
                {
                    if (item is DateRangeHolidaySchedule)
                    {
                        var dateitem = (DateRangeHolidaySchedule)item;
                        // A range is split into one DateRangeHolidaySchedule per day, each built
                        // from the range and that day, so every day entry gets its own object.
                        for (DateTime itemdate = dateitem.StartDate; itemdate <= dateitem.EndDate; itemdate = itemdate.AddDays(1))
                        {
                            index = datetimeutil.GetNumberDay(StartTime, itemdate);
                            var scheduleitem = new DateRangeHolidaySchedule(dateitem, itemdate);
                            Setting.Schedules[index].UpdateSchedule(scheduleitem);
                        }
                    }
                    else
                    {
                        index = datetimeutil.GetNumberDay(StartTime, item.Date);
                        // The day entry receives a clone, not the list item itself.
                        var copy = item.Clone();
                        Setting.Schedules[index].UpdateSchedule(copy);
                    }
                }
            }
        }

        internal void SetYearlySchedules(List<YearlySchedule> yearlyschedules)
        {
            foreach (var item in yearlyschedules)
            {
                int index = datetimeutil.GetNumberDay(StartTime, item.Date);
                Setting.Schedules[index].UpdateSchedule(item);
            }
        }

        /// <summary>
        /// The first loop writes program IDs by list position, not by itemweek.Index, and uses 0
        /// when no program is selected. The second loop applies each item to every enabled day
        /// whose DayOfWeek number (Sunday is 0) equals itemweek.Index; for example, Index 1 updates
        /// every enabled Monday. A WeeklySchedule is built even when SelectedProgram is null.
        /// </summary>
        internal void SetWeeklySchedules(List<WeeklySettingItem> weeklySettingItems)
        {
            int index = 0;
            foreach (var itemweek in weeklySettingItems)
            {
                setting.WeeklySchedules[index] = itemweek.SelectedProgram == null ? 0 : itemweek.SelectedProgram.ID;
                index++;
            }
            foreach (var itemweek in weeklySettingItems)
            {
                for (int i = 0; i < Setting.Schedules.Count; i++)
                {
                    if ((int)Setting.Schedules[i].Date.DayOfWeek == itemweek.Index && Setting.Schedules[i].Enable)
                        Setting.Schedules[i].UpdateSchedule(new WeeklySchedule(Setting.Schedules[i].Date, itemweek.SelectedProgram));
                }
            }
        }

        /// <summary>
        /// Clears only the yearly entry on each listed date, through the day's own
        /// DeleteYearlySchedule.
        /// </summary>
        internal void DeleteYearlySchedules(List<YearlySchedule> yearlyschedules)
        {
            foreach (var item in yearlyschedules)
            {
                int index = datetimeutil.GetNumberDay(StartTime, item.Date);
                Setting.Schedules[index].DeleteYearlySchedule();
            }
        }

        /// <summary>
        /// Writes every schedule, whether or not its date is a holiday.
        /// </summary>
        internal void SetScheduleDuration(List<WELVINIAScheduleModel> schedules)
        {
            foreach (var item in schedules)
            {
                var index = datetimeutil.GetNumberDay(StartTime, item.Date);
                Setting.Schedules[index].UpdateSchedule(item);
            }
        }

        /// <summary>
        /// With overwriteholiday true this behaves like the overload above. With false, dates
        /// covered by HolidaySchedules are skipped, and other dates are written only when their
        /// index is below Schedules.Count.
        /// </summary>
        internal void SetScheduleDuration(List<WELVINIAScheduleModel> schedules, bool overwriteholiday)
        {
            foreach (var item in schedules)
            {
                if (overwriteholiday == true)
                {
                    var index = datetimeutil.GetNumberDay(StartTime, item.Date);
                    Setting.Schedules[index].UpdateSchedule(item);
                }
                else
                {
                    if (IsExistInHoliday(item.Date, HolidaySchedules))
                    {

                    }
                    else
                    {

                        var index = datetimeutil.GetNumberDay(StartTime, item.Date);
                        if (index < Setting.Schedules.Count)
                        { Setting.Schedules[index].UpdateSchedule(item); }


                    }
                }
            }
        }

        /// <summary>
        /// Range bounds are inclusive at both ends and are compared against the date without its
        /// time; a single holiday matches on the calendar day. A null list throws
        /// NullReferenceException in the foreach.
        /// </summary>
        public bool IsExistInHoliday(DateTime date, List<HolidaySchedule> listdate)
        {
            foreach (var item in listdate)
            {
                if (item is DateRangeHolidaySchedule)
                {
                    var itemsc = (DateRangeHolidaySchedule)item;
                    if ((date.Date >= itemsc.StartDate) && (date.Date <= itemsc.EndDate))
                    {
                        return true;
                    }
                }
                else
                {
                    if (item.Date.Date == date.Date)
                        return true;
                }
            }
            return false;
        }

        internal void LoadWeeklySettingSchedules()
        {
        }

        internal void LoadHolidaySchedules(int year)
        {
        }
        #endregion Setting

        #region Networking


        /// <summary>
        /// Opens a session with the device's credentials, queues one FILE_GET_DATA transaction, and
        /// runs it through Authenticate. The local setting changes only when the result is DONE,
        /// and the result is returned in every case.
        /// </summary>
        public Infrastructure.Utilities.Network.Result DownloadSetting(string Path = "")
        {
            try
            {
                Device device = DeviceFactory.CreateDevice();
                WELVINIASession session = new WELVINIASession(device.UserName, device.Password, device);
                session.AddTransaction(CommandPairs.WELVINIA_FILE_PRGDATA, CommandAction.FILE_GET_DATA);
                var result = Authentication.Authenticate(session);

                if (result == global::WELVINIA.Infrastructure.Utilities.Network.Result.DONE)
                {
                    // The downloaded object replaces setting, so later Set calls act on it; the
                    // HolidaySchedules field is not reassigned here.
                    this.setting = (WELVINIAProgramSetting)session.Transactions[0].OutputSetting;
                    if (this.setting.HolidayScheduleDatas == null)
                    {
                        var holidaybuilder = new HolidayBuilder();
                        var allholiday = holidaybuilder.BuildHolidaysForYears(2015, 2050);

                        var holidaydata = new HolidayScheduleData(allholiday);
                        this.setting.HolidayScheduleDatas = holidaydata;
                    }

                    // Writes to disk only when validation succeeds and a path was given; Save
                    // repeats the validation.
                    if (this.setting.Validate("").Code == ErrorCode.SUCCESS && !string.IsNullOrEmpty(Path))
                    {
                        this.Save(Path);
                    }
                }
                return result;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Path is used only as a gate: an empty or null path returns ERROR without contacting the
        /// device.
        /// </summary>
        public Infrastructure.Utilities.Network.Result UploadSetting(string Path = "")
        {
            try
            {
                if (!string.IsNullOrEmpty(Path))
                {
                    Device device = DeviceFactory.CreateDevice();
                    WELVINIASession session = new WELVINIASession(device.UserName, device.Password, device);
                    session.AddTransaction(CommandPairs.WELVINIA_FILE_PRGDATA, CommandAction.FILE_PUT_DATA, this.setting);
                    var result = Authentication.Authenticate(session);
                    return result;
                }
                return global::WELVINIA.Infrastructure.Utilities.Network.Result.ERROR;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Sends the full setting and, in the same session, today's program when today's day entry
        /// has one; both transactions run in a single Authenticate call.
        /// </summary>
        public Infrastructure.Utilities.Network.Result UploadSettingWithTodayProrgam(string Path = "")
        {
            try
            {
                if (!string.IsNullOrEmpty(Path))
                {
                    var today = DateTime.Now;
                    Device device = DeviceFactory.CreateDevice();
                    WELVINIASession session = new WELVINIASession(device.UserName, device.Password, device);
                    session.AddTransaction(CommandPairs.WELVINIA_FILE_PRGDATA, CommandAction.FILE_PUT_DATA, this.setting);
                    var tday = DateTime.Now;
                    // Today at midnight; the match below finds today's entry only if its Date has
                    // no time part.
                    tday = new DateTime(today.Year, today.Month, today.Day);
                    var todayProgram = new WELVINIATodayProgramSetting();
                    var schedule = setting.Schedules.Where(p => p.Date == tday).FirstOrDefault();
                    if (schedule != null && schedule.Program != null) todayProgram.Program = schedule.Program;
                    if (schedule != null && schedule.Program != null)
                        session.AddTransaction(CommandPairs.WELVINIA_FILE_PRGTODAYDATA, CommandAction.FILE_PUT_DATA, todayProgram);
                    var result = Authentication.Authenticate(session);
                    return result;
                }
                return global::WELVINIA.Infrastructure.Utilities.Network.Result.ERROR;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Returns false without touching the file when validation fails or the existing file is
        /// locked; an unlocked existing file is deleted before writing. With the default null path,
        /// File.Exists returns false and File.WriteAllBytes throws ArgumentNullException.
        /// </summary>
        public bool Save(string fullPath = null)
        {
            try
            {
                if (this.setting.Validate("").Code == ErrorCode.SUCCESS)
                {
                    var data = this.setting.Pack();

                    if (File.Exists(fullPath))
                    {
                        if (!FileHandler.IsFileLocked(new FileInfo(fullPath)))
                        {
                            File.Delete(fullPath);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    File.WriteAllBytes(fullPath, data);
                }
                else
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Load(string fullPath = null)
        {
            // The unpack runs synchronously on the WPF UI thread through Dispatcher.Invoke, so
            // Application.Current must exist.
            Application.Current.Dispatcher.Invoke(() =>
            {
                this.setting.UnPack(File.ReadAllBytes(fullPath), 0);
            });
            if (this.setting.HolidayScheduleDatas == null)
            {
                var holidaybuilder = new HolidayBuilder();
                var allholiday = holidaybuilder.BuildHolidaysForYears(2015, 2050);

                var holidaydata = new HolidayScheduleData(allholiday);
                this.setting.HolidayScheduleDatas = holidaydata;
                HolidaySchedules = holidaydata.HolidaySchedules;
            }


            // Each PlayAudioSource timeline's audio source is replaced by the shared instance with
            // the same type and Id. A type missing from the dictionary throws
            // KeyNotFoundException, and a missing Id sets the source to null.
            if (setting.Programs != null)
            {
                foreach (var program in Setting.Programs)
                {
                    foreach (var item in program.Settings)
                    {
                        if (item is PlayAudioSourceScheduleTimeline)
                        {
                            foreach (var itemTimeline in item.Timelines)
                            {
                                AudioSource audiosource = AudioSourceDictionary[((TimeBlockModelPlayAudioSource)itemTimeline).AudioSource.GetType()].FirstOrDefault(p => p.Id == ((TimeBlockModelPlayAudioSource)itemTimeline).AudioSource.Id);
                                ((TimeBlockModelPlayAudioSource)itemTimeline).AudioSource = audiosource;
                            }
                        }
                    }
                }
            }

            // Runs validation, but the result is not used.
            setting.Validate("");
        }

        /// <summary>
        /// Packs the setting as CSV text tagged with the current device ID and writes it in
        /// Shift_JIS encoding; any write error propagates.
        /// </summary>
        public bool SaveFileCSV(string path, ObservableCollection<TimelineGridViewModel> workgrid)
        {
            try
            {
                var deviceID = DeviceFactory.CreateDevice().ID;
                var csv = setting.PackCSV(deviceID);

                File.WriteAllText(path, csv, Encoding.GetEncoding("shift_jis"));
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// AudioSetting is rebuilt on every call. For a DevicePT330, it scans the folder of path
        /// for .wav files and fills SD message slots 1 and 2 by matching each file name without
        /// extension to the message ID. For other devices, it unpacks path and attaches each
        /// message's named file from the same folder when that file exists.
        /// </summary>
        public void LoadAudio(string path)
        {
            try
            {
                AudioSetting = new WELVINIAAudioSetting();
                if (this.targetDevice is DevicePT330)
                {
                    if (Directory.Exists(Path.GetDirectoryName(path)))
                    {
                        string[] files = Directory.GetFiles(Path.GetDirectoryName(path), "*.wav");
                        if (files != null && files.Length > 0)
                        {
                            int index = 0;
                            // Runs for index 0 and 1, which gives IDInNo 1 and 2; a slot with no
                            // matching file gets an empty message so both slots are always
                            // present.
                            for (; 2 > index; ++index)
                            {
                                DMRSDMessage simpleSD = new WELVINIASimpleSDMessage() { IDInNo = index + 1 };
                                string str = files.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p) == simpleSD.ID);
                                if (str != null)
                                    AudioSetting.SDMessages.Add(new WELVINIASimpleSDMessage() { IDInNo = index + 1, TargetSource = new WELVINIAAudioFile().CreateFileAudio(str) });
                                else
                                    AudioSetting.SDMessages.Add(new WELVINIASimpleSDMessage());
                            }
                        }
                    }
                }
                else
                {
                    var data = File.ReadAllBytes(path);
                    AudioSetting.UnPack(data, 0);
                    foreach (var item in AudioSetting.SDMessages)
                    {
                        // path is overwritten inside the loop, so the next message's folder is
                        // taken from this combined path.
                        path = Path.GetDirectoryName(path) + "//" + item.FileName;
                        if (File.Exists(path))
                        {
                            var audiofile = new WELVINIAAudioFile().CreateFileAudio(path);
                            item.TargetSource = audiofile;
                        }
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Replaces SystemSetting with a new object unpacked from offset 0 of the file; read or
        /// unpack errors propagate.
        /// </summary>
        public void LoadSytemsetting(string path)
        {
            try
            {
                SystemSetting = new WELVINIASystemSetting();
                var data = File.ReadAllBytes(path);
                SystemSetting.UnPack(data, 0);

            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        #region Clear data
        /// <summary>
        /// Restores the builder's default programs and schedules; holiday data, weekly program IDs
        /// and the HolidaySchedules field are not changed.
        /// </summary>
        public void ClearData()
        {
            try
            {
                setting.Programs = builder.CreatePrograms();
                setting.Schedules = builder.CreateSchedules();
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Slot ID in Programs receives the default at position ID-1 of a newly generated list; for
        /// example, ID 3 sets Programs[3] from generated[2]. The full default list is regenerated
        /// for each item, and an ID outside the Int16 range makes Convert.ToInt16 throw
        /// OverflowException.
        /// </summary>
        public void ResetPrograms(List<WELVINIAProgram> programs)
        {
            try
            {
                foreach (var item in programs)
                {
                    Setting.Programs[Convert.ToInt16(item.ID)] = WELVINIAProgramSettingBuilder.GenerateProgramsWithSetting()[Convert.ToInt16(item.ID) - 1];
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public void ClearYearLySchedule()
        {
            // Selects days where either priority slot holds a yearly schedule; ToList takes a
            // snapshot first, so deleting entries cannot disturb the query.
            List<WELVINIAScheduleModel> allyearlya = Setting.Schedules.Where(p => (p.HigherPriority is YearlySchedule) || (p.HighestPriority is YearlySchedule)).ToList();
            allyearlya.ForEach(item => { item.DeleteYearlySchedule(); });
        }

        public void ClearHolidaySchedule()
        {
            // Only the HigherPriority slot is checked for holidays; a holiday stored in
            // HighestPriority is not cleared here.
            List<WELVINIAScheduleModel> allholiday = Setting.Schedules.Where(p => (p.HigherPriority is HolidaySchedule)).ToList();
            allholiday.ForEach(item=> item.DeleteHolidaySchedule());
        }

        #endregion
    }
}
