using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using DeviceStandIn;
using WELVINIA.App.Model.ProgramSetting;
using WELVINIA.App.ViewModel.ProgramSetting.Program;
using WELVINIA.Controls.ZendeBex;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.Utilities.Network;
using Xunit;

namespace WELVINIA.Tests
{
    /// <summary>
    /// The program-setting screens (003): their models, and the step editor of the program and
    /// today's-program editors, against the DMR unit's stand-in hosted in-process on a free port.
    /// The models talk to DeviceFactory.CreateDevice(): the PT340 of the configuration.
    /// </summary>
    [Collection("DevicePT340.Instance")]
    public class ProgramSettingTests : IDisposable
    {
        private const string User = "admin";
        private const string Password = "secret";

        private readonly DMRUnitStandIn standIn = new DMRUnitStandIn(0, (byte)ModelDevice.PT340, User, Password);
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ProgramSettingTests-" + Guid.NewGuid().ToString("N"));

        public ProgramSettingTests()
        {
            Device device = DeviceFactory.CreateDevice();
            device.IP = "127.0.0.1";
            device.Port = standIn.Port;
            device.UserName = User;
            device.Password = Password;
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            standIn.Dispose();
            Directory.Delete(folder, true);
        }

        private static int DayIndex(DateTime date)
        {
            return (date - new DateTime(2015, 1, 1)).Days;
        }

        /// <summary>
        /// Adds a step to the volume row of the program as the program editor does: EditProgramViewModel.PopulateSetting
        /// hands the program's volume timelines to its volume grid, whose row opens the step editor
        /// (TimelineRowViewModel.ShowEditForm, whose view is WPF) and applies its BlockUpdated (OnBlockUpdated, protected).
        /// EditProgramViewModel itself refers to the WPF-bound ProgramSettingViewModel.
        /// </summary>
        private static EditProgramStepPopupViewModel AddVolumeStep(WELVINIAProgram program, string start, string end, int volume)
        {
            var grid = new TimelineGridVolumeControlViewModel();
            grid.Settings = program.Settings.Where(p => p is VolumeControlScheduleTimeline).ToList();
            TimelineRowViewModel row = grid.Rows[0];
            TimeBlockModel block = row.CreateDefaultBlockModel();
            block.Start = null;
            var step = new EditProgramStepPopupViewModel(new TimelineBlockClickedParameter(Operator.Add, row.Timeline.Timelines, block), row);
            step.BlockUpdated += (EventHandler<TimelineBlockEventArg>)Delegate.CreateDelegate(typeof(EventHandler<TimelineBlockEventArg>), row,
                typeof(TimelineRowViewModel).GetMethod("OnBlockUpdated", BindingFlags.NonPublic | BindingFlags.Instance));
            string[] s = start.Split(':'), t = end.Split(':');
            step.EditRegions[0].SelectedHour = s[0]; step.EditRegions[0].SelectedMinute = s[1]; step.EditRegions[0].SelectedSecond = s[2];
            step.EditRegions[1].SelectedHour = t[0]; step.EditRegions[1].SelectedMinute = t[1]; step.EditRegions[1].SelectedSecond = t[2];
            step.SelectedVolume = volume;
            step.AddCommand.Execute(null);
            return step;
        }

        [Fact]
        public void ProgramSetting_UploadWithTodayProgram_DownloadAndSave()
        {
            // ProgramSettingViewModel.OnUploadCommand (with today's program) then OnDownloadCommand
            var model = new WELVINIAProgramSettingModel();
            WELVINIAProgram program = model.Setting.Programs[3];
            program.Name = "Morning";
            AddVolumeStep(program, "08:00:00", "09:30:00", 2);
            model.Setting.Schedules[DayIndex(DateTime.Today)].UpdateSchedule(new YearlySchedule(DateTime.Today, program));
            string uploaded = Path.Combine(folder, "upload.dat");
            Assert.True(model.Save(uploaded));

            Assert.Equal(Result.SUCCESS, model.UploadSettingWithTodayProrgam(uploaded));

            var downloaded = new WELVINIAProgramSettingModel();
            string saved = Path.Combine(folder, "download.dat");
            Assert.Equal(Result.SUCCESS, downloaded.DownloadSetting(saved));
            WELVINIAProgram back = downloaded.Setting.Programs[3];
            Assert.Equal("Morning", back.Name);
            var step = (TimelineBlockModelVolumeControl)back.VolumeControlScheduleTimelines[0].Timelines.Single();
            Assert.Equal("08:00:00-09:30:00/2", step.Start + "-" + step.End + "/" + step.Volume);
            Assert.Equal("Morning", downloaded.Setting.Schedules[DayIndex(DateTime.Today)].Program.Name);
            Assert.Equal(File.ReadAllBytes(uploaded), File.ReadAllBytes(saved));

            var today = new TodayProgramSettingModel();
            Assert.Equal(Result.SUCCESS, today.DownloadSetting());
            Assert.Equal("Morning", today.ProgramSetting.Program.Name);
        }

        [Fact]
        public void TodayProgram_DownloadEditUpload()
        {
            // WELVINIARemoteControlModel.EditProgram: download, edit in the program editor, UploadCommand
            var first = new TodayProgramSettingModel
            {
                ProgramSetting = new WELVINIATodayProgramSetting { Program = new WELVINIAProgramSettingModel().Setting.Programs[1] }
            };
            Assert.Equal(Result.SUCCESS, first.UploadSetting(""));

            var model = new TodayProgramSettingModel();
            Assert.Equal(Result.SUCCESS, model.DownloadSetting());
            AddVolumeStep(model.ProgramSetting.Program, "10:00:00", "10:15:00", 4);
            Assert.Equal(Result.SUCCESS, model.UploadSetting(""));

            var again = new TodayProgramSettingModel();
            Assert.Equal(Result.SUCCESS, again.DownloadSetting());
            var step = (TimelineBlockModelVolumeControl)again.ProgramSetting.Program.VolumeControlScheduleTimelines[0].Timelines.Single();
            Assert.Equal("10:00:00-10:15:00/4", step.Start + "-" + step.End + "/" + step.Volume);
        }

        [Fact]
        public void StepEditor_EditStepTimes_AndOneShotAudioStep()
        {
            // a row holds several steps: the editor opens on a row of two and adds a third, its steps sorted by start
            WELVINIAProgram program = new WELVINIAProgramSettingModel().Setting.Programs[1];
            AddVolumeStep(program, "17:00:00", "17:30:00", 1);
            AddVolumeStep(program, "11:15:00", "11:45:30", 3);
            EditProgramStepPopupViewModel step = AddVolumeStep(program, "06:30:00", "07:00:00", 1);
            Assert.Equal(new[] { "06:30:00", "11:15:00", "17:00:00" }, step.Blocks.Select(b => b.Start.ToString()));

            // the step just added stays selected in the step editor; its end time is changed (EditCommand)
            Assert.NotNull(step.SelectedBlock);
            step.EditRegions[1].SelectedMinute = "30";
            step.EditCommand.Execute(null);
            Assert.Equal("07:30:00", program.VolumeControlScheduleTimelines[0].Timelines.Single(b => b.Start.Hours == 6).End.ToString());

            // the audio row allows a one-shot step: an empty end time ("--") and a source of the shared list
            var grid = new TimelineGridPlayAudioSourceViewModel();
            grid.Settings = program.Settings.Where(p => p is PlayAudioSourceScheduleTimeline).ToList();
            TimelineRowViewModel row = grid.Rows[0];
            TimeBlockModel block = row.CreateDefaultBlockModel();
            block.Start = null;
            var audio = new EditProgramStepPopupViewModel(new TimelineBlockClickedParameter(Operator.Add, row.Timeline.Timelines, block), row);
            audio.BlockUpdated += (sender, e) => row.Timeline.Timelines.Add(e.BlockData);
            audio.EditRegions[0].CurrentTime = new HourInDay(7 * 3600);
            audio.SelectedSource = typeof(OriginAudioSource);
            audio.SelectedAudioSource = audio.AudioSources[2];
            audio.AddCommand.Execute(null);
            var added = (TimeBlockModelPlayAudioSource)program.PlayAudioSourceScheduleTimelines[0].Timelines.Single();
            Assert.Equal("07:00:00", added.Start.ToString());
            Assert.Null(added.End);
            Assert.Same(audio.AudioSources[2], added.AudioSource);
        }

        [Fact]
        public void ProgramFile_SaveLoad_AndCsvExport()
        {
            // OnSaveSetting → Model.Save; OnLoadSetting → Model.Load runs WELVINIAProgramSetting.UnPack
            // on the UI dispatcher, so the file is read back through UnPack; SaveCSVCommand → SaveFileCSV
            var model = new WELVINIAProgramSettingModel();
            model.Setting.Programs[5].Name = "Evening";
            model.Setting.ProgramChangeTime = new HourInDay(3600);
            string path = Path.Combine(folder, "program.dat");
            Assert.True(model.Save(path));

            var loaded = new WELVINIAProgramSetting();
            loaded.UnPack(File.ReadAllBytes(path), 0);
            Assert.Equal("Evening", loaded.Programs[5].Name);
            Assert.Equal(3600, loaded.ProgramChangeTime.ToSeconds());

            string csv = Path.Combine(folder, "program.csv");
            Assert.True(model.SaveFileCSV(csv, null));
            string text = File.ReadAllText(csv, Encoding.GetEncoding("shift_jis"));
            Assert.Contains("日付変更時刻,01:00:00", text);
            Assert.Contains("Evening", text);

            // a file whose holiday data names a type that is not the program's is refused before that type is built
            model.Setting.HolidayScheduleDatas.HolidaySchedules.Add(new ForeignHoliday { Date = new DateTime(2015, 5, 5) });
            Assert.True(model.Save(path));
            Assert.ThrowsAny<Exception>(() => new WELVINIAProgramSetting().UnPack(File.ReadAllBytes(path), 0));
            Assert.False(ForeignHoliday.Built);
        }

        [Serializable]
        private class ForeignHoliday : FixedDateSingleDayHolidaySchedule
        {
            public static bool Built;
            public ForeignHoliday() { }
            protected ForeignHoliday(SerializationInfo info, StreamingContext context) : base(info, context) { Built = true; }
        }

        [Fact]
        public void Schedules_YearlyWeeklyHoliday_AndClear()
        {
            // The schedule tab's setters are internal to the App (WELVINIAProgramSettingModel.SetWeeklySchedules,
            // SetScheduleDuration, SetHolidaySchedules) and their view models hold WPF types: each does
            // Setting.Schedules[day].UpdateSchedule(...) for its days, done here directly
            var model = new WELVINIAProgramSettingModel();
            WELVINIAProgram p1 = model.Setting.Programs[1], p2 = model.Setting.Programs[2], p3 = model.Setting.Programs[3];
            DateTime monday = new DateTime(2030, 6, 3), tuesday = monday.AddDays(1), newYear = new DateTime(2030, 1, 1);
            foreach (WELVINIAScheduleModel day in model.Setting.Schedules.Where(d => d.Date.DayOfWeek == DayOfWeek.Monday || d.Date.DayOfWeek == DayOfWeek.Tuesday))
                day.UpdateSchedule(new WeeklySchedule(day.Date, p2));
            // yearly over holiday over weekly
            model.Setting.Schedules[DayIndex(tuesday)].UpdateSchedule(new YearlySchedule(tuesday, p1));
            model.Setting.Schedules[DayIndex(tuesday)].UpdateSchedule(new FixedDateSingleDayHolidaySchedule { Date = tuesday, Program = p3 });
            model.Setting.Schedules[DayIndex(monday)].UpdateSchedule(new FixedDateSingleDayHolidaySchedule { Date = monday, Program = p1 });
            Assert.Equal(new[] { p1.ID, p1.ID }, new[] { model.Setting.Schedules[DayIndex(tuesday)].Program.ID, model.Setting.Schedules[DayIndex(monday)].Program.ID });

            // the default holidays (2015-2050) that "do not overwrite holidays" keeps
            Assert.True(model.IsExistInHoliday(newYear, model.HolidaySchedules));
            Assert.False(model.IsExistInHoliday(tuesday, model.HolidaySchedules));
            Assert.Contains(newYear, model.GetListHolidaysByMonth(model.HolidaySchedules, new WELVINIAMonth(1, 2030)));

            // ClearProgramSettingViewModel.OnOKCommand: reset program 1, clear yearly and holiday entries
            p1.Name = "Changed";
            model.ResetPrograms(new List<WELVINIAProgram> { p1 });
            model.ClearYearLySchedule();
            Assert.Equal(p3.ID, model.Setting.Schedules[DayIndex(tuesday)].Program.ID);
            model.ClearHolidaySchedule();
            Assert.NotEqual("Changed", model.Setting.Programs[1].Name);
            Assert.Equal(new[] { p2.ID, p2.ID }, new[] { model.Setting.Schedules[DayIndex(tuesday)].Program.ID, model.Setting.Schedules[DayIndex(monday)].Program.ID });
        }
    }
}
