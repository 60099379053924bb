/*
 * Round-trips each device setting through Pack and its byte-array constructor or UnPack. The tests
 * check lengths, field values and the exceptions raised for a wrong length, checksum or device ID,
 * then cover CSV export, holiday rules and how program time blocks are packed and split. The
 * helpers build fixtures: WithTrailer appends the trailer the unit sends, NewSystemSetting and
 * NewProgramSetting build full settings, and Day finds a day's schedule by its offset from
 * StartDate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Utilities;
using Xunit;

namespace WELVINIA.Tests
{
    /// <summary>
    /// Domain (005): device settings in the unit's binary format, CSV export, holidays and program timelines.
    /// StartTimeTimelineRow holds static state: every test here sets the change time it needs.
    /// </summary>
    public class DomainTests
    {
        /// <summary>
        /// The device ID that Pack writes and unpacking expects. Tests add 1 to it to get
        /// InvalidUnitTypeException.
        /// </summary>
        private static readonly short UnitID = DeviceFactory.CreateDevice().ID;

        /// <summary>content + [pad] + checksum + device ID, as the unit sends download-only containers</summary>
        private static byte[] WithTrailer(byte[] content, short deviceID)
        {
            // The checksum is computed over the frame built from the content and device ID, not
            // over the bytes appended below.
            byte[] frame = CheckSumGenerator.CreateData4DRMChecksum(content, deviceID);
            var data = new List<byte>(content);
            // Pads odd content to an even length before the trailer, as Pack does (5853 content
            // bytes become 5854 in the audio setting test).
            if (data.Count % 2 != 0)
                data.Add(0);
            data.AddRange(CheckSumGenerator.CalculateCheckSum(frame));
            data.AddRange(ByteConverter.ConvertInt16ToByteArray(deviceID));
            return data.ToArray();
        }

        private static byte[] Concat(params byte[][] parts)
        {
            // Joins the parts in argument order.
            return parts.SelectMany(p => p).ToArray();
        }

        private static WELVINIASystemSetting NewSystemSetting()
        {
            // Method 3 and mode 2 show up in the CSV test as the NTP and AUTO entries.
            var setting = new WELVINIASystemSetting { TimeAdjustMethod = 3, ScheduleStartMode = 2 };
            // Eight inputs of 18 packed bytes each. Input 1 gets message source 12, which reads
            // back as MSG012.
            setting.ExternalControlInputs = Enumerable.Range(1, 8).Select(i => new ExternalControlInput { Id = i, Name = "IN" + i }).ToList();
            setting.ExternalControlInputs[0].PlayBackAudioSource = new MessageAudioSource { Id = 12 };
            setting.ExternalControlOutputNames = new ObservableCollection<ExternalControlOutput>(
                Enumerable.Range(1, 10).Select(i => new ExternalControlOutput { Id = i, Name = "OUT" + i }));
            // Three assignments: the first targets program 4, the second list source 3, and the
            // third has no target.
            setting.FunctionAssignments = Enumerable.Range(1, 3).Select(i => new FunctionAssignment { Id = i, Name = "F" + i }).ToList();
            setting.FunctionAssignments[0].Target = new WELVINIAProgram(4, "P4");
            setting.FunctionAssignments[1].Target = new ListAudioSource { Id = 3 };
            return setting;
        }

        /// <summary>Programs 0..24, weekly table and one schedule per day 2015..2050, as WELVINIAProgramSettingBuilder makes them.</summary>
        private static WELVINIAProgramSetting NewProgramSetting()
        {
            var setting = new WELVINIAProgramSetting();
            // Slot 0 holds NO_PRGRAM, so Programs[id] is the program with that ID, and there are
            // 25 entries.
            var programs = new ObservableCollection<WELVINIAProgram> { Constant.NO_PRGRAM };
            for (byte id = 1; id < 25; id++)
            {
                var program = new WELVINIAProgram { ID = id, Name = "P" + id };
                // CreateNewSetting gives each program its 21 timeline rows.
                program.CreateNewSetting();
                programs.Add(program);
            }
            setting.Programs = programs;
            // Read back, a Sunday resolves to program 1 and a weekday to program 2.
            setting.WeeklySchedules = new ObservableCollection<int> { 1, 2, 2, 2, 2, 2, 1 };
            setting.Schedules = new ObservableCollection<WELVINIAScheduleModel>();
            // One schedule per day from StartDate to EndDate inclusive (13149 entries), each
            // starting on program 0.
            for (var day = DateTimeConstant.StartDate; day <= DateTimeConstant.EndDate; day = day.AddDays(1))
            {
                setting.Schedules.Add(new WeeklySchedule { Date = day, Program = programs[0] });
            }
            // Holidays are built for 2015 only.
            setting.HolidayScheduleDatas = new HolidayScheduleData(new HolidayBuilder().BuildHolidaysForYears(2015, 2015));
            return setting;
        }

        private static WELVINIAScheduleModel Day(WELVINIAProgramSetting setting, DateTime date)
        {
            // Relies on Schedules holding one entry per consecutive day from StartDate; an earlier
            // date gives a negative index and throws.
            return setting.Schedules[(date - DateTimeConstant.StartDate).Days];
        }

        [Fact]
        public void Settings_WithoutTrailer_PackAndUnpack()
        {
            // Settings without a trailer round-trip through Pack and the byte-array constructor
            // alone.
            Assert.Equal(6000, new DMRTCPSetting(new DMRTCPSetting { Port = 6000 }.Pack()).Port);

            var ntp = new DMRNTPSetting(new DMRNTPSetting { NTPServerAddress = "ntp.example.jp", Port = 123 }.Pack());
            Assert.Equal("ntp.example.jp", ntp.NTPServerAddress);
            Assert.Equal(123, ntp.Port);

            byte[] dnsBytes = new DMRDNSSetting { DNSMode = 1, PrimaryAddress = new IPAddressBytes("192.168.0.1"), SecondaryAddress = new IPAddressBytes("8.8.8.8") }.Pack();
            // The DNS setting packs to 33 bytes.
            Assert.Equal(33, dnsBytes.Length);
            var dns = new DMRDNSSetting(dnsBytes);
            Assert.Equal("192.168.0.1", dns.PrimaryAddress.ToString());
            Assert.Equal("8.8.8.8", dns.SecondaryAddress.ToString());

            Assert.Equal(7, new WELVINIAUnitAddressSetting(new WELVINIAUnitAddressSetting { UnitAddressNo = 7 }.Pack()).UnitAddressNo);

            byte[] userBytes = new WELVINIAUserInfoSetting { UserID = "admin", Password = "secret" }.Pack();
            // 128 bytes: the first 64 hold the user ID, and the password half must not carry its
            // plain letters.
            Assert.Equal(128, userBytes.Length);
            Assert.DoesNotContain((byte)'s', userBytes.Skip(64)); // encrypted, not plain text
            var user = new WELVINIAUserInfoSetting(userBytes);
            Assert.Equal("admin", user.UserID);
            Assert.Equal("secret", user.Password);

            // The upload form is one byte; the download form adds a second byte, the attenuation.
            Assert.Equal(new byte[] { 30 }, new WELVINIAVolumeSetting { VolumeLevel = 30 }.Pack());
            var volume = new WELVINIAVolumeDownloadSetting(new byte[] { 30, 2 });
            Assert.Equal(30, volume.VolumeLevel);
            Assert.Equal(2, volume.VolumeAttenuation);

            // equipment: 26 bytes written, 32 (MAC first) read back
            var upload = new WELVINIAEquipmentUploadSetting
            {
                DHCPSetting = 0, IPAddress = new IPAddressBytes("192.168.1.20"), SubnetMask = new IPAddressBytes("255.255.255.0"),
                DefaultGateway = new IPAddressBytes("192.168.1.1"), DefaultCommunicationSpeed = 2
            };
            byte[] uploadBytes = upload.Pack();
            Assert.Equal(26, uploadBytes.Length);
            // The download layout is the 26 upload bytes preceded by a 6-byte MAC address.
            var download = new WELVINIAEquipmentDownloadSetting(Concat(new byte[] { 0, 0x1B, 0x2C, 0x3D, 0x4E, 0x5F }, uploadBytes));
            Assert.Equal("192.168.1.20", download.IPAddress.ToString());
            Assert.Equal("255.255.255.0", download.SubnetMask.ToString());
            Assert.Equal("192.168.1.1", download.DefaultGateway.ToString());
            Assert.Equal(2, download.DefaultCommunicationSpeed);
            Assert.Equal(new byte[] { 0, 0x1B, 0x2C, 0x3D, 0x4E, 0x5F }, download.MACAddress.Bytes);

            // Three fixed 8-byte strings, read back in order as the IPL, FPGA and APL versions.
            var versions = new WELVINIAVersionInfoSetting(Concat(ByteConverter.ConvertStringToByteArray("1.00", 8),
                ByteConverter.ConvertStringToByteArray("2.10", 8), ByteConverter.ConvertStringToByteArray("3.20", 8)));
            Assert.Equal(new[] { "1.00", "2.10", "3.20" }, new[] { versions.IPLVersion, versions.FPGAVersion, versions.APLVersion });

            // 2 status bytes, a 16-byte program name, then 3 bytes for playback status and audio
            // source kind and ID: 21 bytes.
            var status = new WELVINIAProgramExecutionStatusSetting(Concat(new byte[] { 1, 5 }, ByteConverter.ConvertStringToByteArray("P5", 16), new byte[] { 1, 2, 9 }));
            Assert.Equal(new object[] { (byte)1, (byte)5, "P5", (byte)1, (byte)2, (byte)9 },
                new object[] { status.ExecutionStatus, status.ProgramID, status.ProgramName, status.PlaybackStatus, status.AudioSourceKind, status.AudioSourceID });

            // BitConverter uses the machine byte order for the 8-byte free space.
            Assert.Equal(123456789012L, new DMRSDCardCapacitySetting(BitConverter.GetBytes(123456789012L)).FreeSpace);
            Assert.Equal(-559038737, new WELVINIASeedSetting(ByteConverter.ConvertInt32ToByteArray(-559038737)).Seed);

            var hash = new WELVINIAHashSetting { Seed = 42, UserName = "admin", Password = "secret" };
            // Pack returns exactly the hash of seed, user name and password.
            Assert.Equal(HashGenerator.CalculateHashForIntSeed(42, "admin", "secret"), hash.Pack());

            // wrong lengths are refused
            Assert.Throws<InvalidDataException>(() => new DMRTCPSetting(new byte[3]));
            Assert.Throws<InvalidDataException>(() => new WELVINIAUserInfoSetting(new byte[127]));
            Assert.Throws<InvalidDataException>(() => new WELVINIAEquipmentDownloadSetting(new byte[26]));
            Assert.Throws<InvalidDataException>(() => new WELVINIAProgramExecutionStatusSetting(new byte[20]));
            // Unlike the others, the capacity setting throws ArgumentException on a short buffer.
            Assert.Throws<ArgumentException>(() => new DMRSDCardCapacitySetting(new byte[4]));
        }

        [Fact]
        public void Settings_WithChecksumTrailer_PackUnpackAndRefuseBadFrames()
        {
            // system setting: packing only (its UnPack calls WPF's Dispatcher, which Mono lacks)
            byte[] system = NewSystemSetting().Pack();
            // 364 bytes: the first input starts at offset 1, the 8 inputs take 18 bytes each, the
            // 10 outputs 16 each, then the function assignments follow, ending with the checksum
            // and the device ID in the last four bytes.
            Assert.Equal(364, system.Length);
            Assert.True(CheckSumGenerator.CheckCheckSum(system));
            Assert.Equal(UnitID, ByteConverter.ConvertByteArrayToInt16(new[] { system[362], system[363] }));
            var input = new ExternalControlInput(system.Skip(1).Take(18).ToArray());
            Assert.Equal("IN1", input.Name);
            Assert.Equal("MSG012", input.PlayBackAudioSource.IDStr);
            // Skips the leading byte, 8 * 18 input bytes and 10 * 16 output bytes to reach the
            // first assignment.
            var function = new FunctionAssignment(system.Skip(1 + 8 * 18 + 10 * 16).Take(18).ToArray());
            Assert.Equal(4, ((WELVINIAProgram)function.Target).ID);

            // program setting
            StartTimeTimelineRow.SetChangeTime(new HourInDay(0));
            var programSetting = NewProgramSetting();
            // 5 * 3600 + 30 * 60 = 19800 s, which reads back as 05:30:00.
            programSetting.ProgramChangeTime = new HourInDay(5 * 3600 + 30 * 60);
            // Settings[0] is the row that reads back as PlayAudioSourceScheduleTimelines[0].
            programSetting.Programs[3].Settings[0].Timelines.Add(new TimeBlockModelPlayAudioSource
            {
                AudioSource = new MessageAudioSource { Id = 7 }, Start = new HourInDay(8 * 3600), End = new HourInDay(8 * 3600 + 1800)
            });
            var childrensDay = new DateTime(2015, 5, 5);
            var greeneryDay = new DateTime(2015, 5, 4);
            // Both the holiday data and the day's schedule get program 3, so packing sees the same
            // program in both places.
            foreach (var holiday in programSetting.HolidayScheduleDatas.HolidaySchedules.Where(h => h.Date == childrensDay || h.Date == greeneryDay))
            {
                holiday.Program = programSetting.Programs[3];
                Day(programSetting, holiday.Date).UpdateSchedule(new HolidaySchedule(holiday.Date, programSetting.Programs[3], holiday.Description));
            }
            // A yearly schedule with program 4 is added on top of the holiday on the same day.
            Day(programSetting, childrensDay).UpdateSchedule(new YearlySchedule(childrensDay, programSetting.Programs[4]));
            byte[] packed = programSetting.Pack();
            // An odd-length pack is normalized, with its content length taken as the length minus
            // 4, before the checksum is checked.
            Assert.True(CheckSumGenerator.CheckCheckSum(packed.Length % 2 == 0 ? packed : CheckSumGenerator.NormalizeDataWithChecksum(packed, packed.Length - 4)));

            var read = new WELVINIAProgramSetting(packed);
            Assert.Equal("05:30:00", read.ProgramChangeTime.ToString());
            Assert.Equal(25, read.Programs.Count);
            Assert.Equal(new[] { 1, 2, 2, 2, 2, 2, 1 }, read.WeeklySchedules.ToArray());
            var block = (TimeBlockModelPlayAudioSource)read.Programs[3].PlayAudioSourceScheduleTimelines[0].Timelines.Single();
            Assert.Equal("MSG007", block.AudioSource.IDStr);
            Assert.Equal("08:00:00-08:30:00", block.Start + "-" + block.End);
            // The day schedules are rebuilt in full from the weekly table, the holidays and the
            // yearly entries.
            Assert.Equal(13149, read.Schedules.Count);
            Assert.Equal(2, read.Schedules[0].Program.ID);                          // 2015-01-01 Thursday: weekly
            Assert.Equal(1, Day(read, new DateTime(2015, 1, 4)).Program.ID);         // Sunday: weekly
            Assert.IsType<HolidaySchedule>(Day(read, greeneryDay).HighestPriority);  // holiday over weekly
            Assert.Equal(3, Day(read, greeneryDay).Program.ID);
            Assert.IsType<YearlySchedule>(Day(read, childrensDay).HighestPriority);  // yearly over holiday
            Assert.Equal(4, Day(read, childrensDay).Program.ID);
            // The holiday entry stays on the day even though the yearly entry outranks it.
            Assert.NotNull(Day(read, childrensDay).GetHolidaySchedule());
            Assert.Equal(programSetting.HolidayScheduleDatas.HolidaySchedules.Count, read.HolidayScheduleDatas.HolidaySchedules.Count);

            byte[] badChecksum = (byte[])packed.Clone();
            // Changing a content byte breaks the checksum.
            badChecksum[100] ^= 0xFF;
            Assert.Throws<InvalidChecksumException>(() => new WELVINIAProgramSetting(badChecksum));
            byte[] otherUnit = (byte[])packed.Clone();
            // Changing the first of the two device ID bytes gives InvalidUnitTypeException, not a
            // checksum error.
            otherUnit[otherUnit.Length - 2] = (byte)(UnitID + 1);
            Assert.Throws<InvalidUnitTypeException>(() => new WELVINIAProgramSetting(otherUnit));
            // A zero-filled buffer of this length is refused as bad data.
            Assert.Throws<InvalidDataException>(() => new WELVINIAProgramSetting(new byte[26310]));

            // today's program
            var today = new WELVINIATodayProgramSetting { Program = programSetting.Programs[3] };
            byte[] todayBytes = today.Pack();
            // Same normalization as for the program setting, since this pack may also have an odd
            // length.
            Assert.True(CheckSumGenerator.CheckCheckSum(todayBytes.Length % 2 == 0 ? todayBytes : CheckSumGenerator.NormalizeDataWithChecksum(todayBytes, todayBytes.Length - 4)));
            var todayRead = new WELVINIATodayProgramSetting(todayBytes);
            Assert.Equal(3, todayRead.Program.ID);
            Assert.Equal("P3", todayRead.Program.Name);
            Assert.Single(todayRead.Program.PlayAudioSourceScheduleTimelines[0].Timelines);
            // Changing a byte of the today's-program data is caught by the checksum.
            todayBytes[5] ^= 0xFF;
            Assert.Throws<InvalidChecksumException>(() => new WELVINIATodayProgramSetting(todayBytes));
            Assert.Throws<InvalidDataException>(() => new WELVINIATodayProgramSetting(new byte[17]));

            // event log: date of the log + n records of 64 bytes
            byte[] record = Concat(BitConverter.GetBytes((short)2016), new byte[] { 3, 4, 10, 20, 30, 1, 2 }, BitConverter.GetBytes((short)300),
                ByteConverter.ConvertStringToByteArray("SOUND_UPLOAD", 53));
            // The 6-byte log header holds a two-digit year (16 becomes 2016), month, day, hour,
            // minute and second, followed by two records and the trailer.
            byte[] log = WithTrailer(Concat(new byte[] { 16, 3, 4, 11, 0, 0 }, record, record), UnitID);
            var logSetting = new WELVINIALogDataSetting(log);
            Assert.Equal(new DateTime(2016, 3, 4, 11, 0, 0), logSetting.OccuredDateTime);
            Assert.Equal(2, logSetting.LogDatas.Count);
            // Records are numbered from 1, so the second record has ID 2.
            Assert.Equal(new DateTime(2016, 3, 4, 10, 20, 30), logSetting.LogDatas[1].OccuredDateTime);
            Assert.Equal(new object[] { 2, (byte)1, (byte)2, (short)300, "SOUND_UPLOAD" },
                new object[] { logSetting.LogDatas[1].ID, logSetting.LogDatas[1].LogDataKNo, logSetting.LogDatas[1].LogDataDNo, logSetting.LogDatas[1].LogDataFNo, logSetting.LogDatas[1].AdditionalInfor });
            // Changing a content byte is caught by the checksum.
            log[10] ^= 0xFF;
            Assert.Throws<InvalidChecksumException>(() => new WELVINIALogDataSetting(log));
            Assert.Throws<InvalidUnitTypeException>(() => new WELVINIALogDataSetting(WithTrailer(Concat(new byte[] { 16, 3, 4, 11, 0, 0 }, record), (short)(UnitID + 1))));
            // 63 record bytes are not a whole number of 64-byte records, which gives
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new WELVINIALogDataSetting(new byte[6 + 63 + 4]));
        }

        [Fact]
        public void SystemAndProgramSettings_ExportCsv()
        {
            // The argument picks the unit model: 0 has two function buttons, 1 lists a third with
            // no function, 2 leaves out the time-correction section, and 3 is refused.
            string system = NewSystemSetting().PackCSV(0);
            Assert.Contains("時刻補正手段, NTP", system);
            Assert.Contains("オートスタート,AUTO", system);
            Assert.Contains("1,IN1,", system);
            Assert.Contains("F1,F1,プログラム差し換え,プログラム,D04,-,", system);
            Assert.Contains("F2,F2,音源データ再生,", system);
            Assert.Contains("10,OUT10", system);
            Assert.DoesNotContain("F3,", system);                  // third button only on PT330
            Assert.Contains("F3,F3,機能なし", NewSystemSetting().PackCSV(1));
            Assert.DoesNotContain("[時刻補正]", NewSystemSetting().PackCSV(2));
            Assert.Throws<ArgumentException>(() => NewSystemSetting().PackCSV(3));

            StartTimeTimelineRow.SetChangeTime(new HourInDay(0));
            var programSetting = NewProgramSetting();
            // Each new program has exactly one volume row.
            programSetting.Programs[1].Settings.OfType<VolumeControlScheduleTimeline>().Single().Timelines.Add(
                new TimelineBlockModelVolumeControl { Volume = 3, Name = "VOL", Start = new HourInDay(9 * 3600), End = new HourInDay(10 * 3600) });
            string csv = programSetting.PackCSV(0);
            Assert.Contains("[日付変更時刻]" + Environment.NewLine + "日付変更時刻,00:00:00", csv);
            Assert.Contains("D01,P1", csv);
            // The 09:00-10:00 volume block at level 3 is exported as -20dB.
            Assert.Contains("09:00:00,10:00:00,,,●,,VOL,,,,-20dB", csv);
            // Weekly rows name the day, the program ID as D01 or D02, and the program name.
            Assert.Contains("日,D01,P1", csv);
            Assert.Contains("月,D02,P2", csv);
            // Holiday rows end with the kind of rule that made the day.
            Assert.Contains("2015/03/21,,春分の日,,単年", csv);
            Assert.Contains("2015/01/12,,成人の日,曜日指定", csv);
            Assert.Contains("2015/01/01,,元日,固定日指定", csv);
        }

        [Fact]
        public void Holidays_RulesBuildTheDaysOfAYear()
        {
            var y2015 = new HolidayBuilder().BuildHolidaysForYears(2015, 2015);
            // Holidays come out in date order, and a rule can add a substitute day and a
            // sandwiched day.
            string[] days2015 = y2015.Select(h => h.Date.ToString("MM/dd") + " " + h.Description).ToArray();
            Assert.Equal(new[]
            {
                "01/01 元日", "01/12 成人の日", "02/11 建国記念の日", "03/21 春分の日", "04/29 昭和の日", "05/03 憲法記念日",
                "05/04 みどりの日", "05/05 こどもの日", "05/06 振替休日", "07/20 海の日", "09/21 敬老の日", "09/22 国民の休日",
                "09/23 秋分の日", "10/12 体育の日", "11/03 文化の日", "11/23 勤労感謝の日", "12/23 天皇誕生日"
            }, days2015);
            // Index 3 is an annually determined day, 8 a substitute day, 11 a sandwiched day and 9
            // a fixed-weekday day.
            Assert.IsType<DetermintedAnnuallySingleDayHoliday>(y2015[3]);
            Assert.IsType<SubstitudeDaySingleDayHoliday>(y2015[8]);
            Assert.IsType<SandwichedDaySingleDayHoliday>(y2015[11]);
            Assert.IsType<FixedDayOfWeekSingleDayHoliday>(y2015[9]);

            // from 2020 the Emperor's birthday is 02/23; on a Sunday it gives Monday a substitute holiday (no shift needed)
            var y2020 = new HolidayBuilder().BuildHolidaysForYears(2020, 2020).Select(h => h.Date.ToString("MM/dd") + " " + h.Description).ToList();
            Assert.Contains("02/23 天皇誕生日", y2020);
            Assert.Contains("02/24 振替休日", y2020);
            Assert.DoesNotContain(y2020, d => d.StartsWith("12/23"));

            // fixed-weekday rule: the 5th ("last") Monday of a month with four Mondays
            var lastMonday = new FixedDayOfWeekSingleDayHolidayBuilder(2015, DayOfWeek.Monday, 5, 5, "last");
            lastMonday.BuildHoliday();
            Assert.Equal(new DateTime(2015, 5, 25), lastMonday.Schedule.Date);
        }

        [Fact]
        public void ProgramTimeline_StepsPackUnpack_AndSplitAtTheDayChangeTime()
        {
            // No slot width and a 00:00 change time, so the row starts at midnight and nothing is
            // cut while packing.
            StartTimeTimelineRow.Duration = 0;
            StartTimeTimelineRow.SetChangeTime(new HourInDay(0));
            var program = new WELVINIAProgram(2, "P2");
            program.CreateNewSetting();
            // CreateNewSetting makes 21 rows, and the block lists index into them by kind.
            Assert.Equal(21, program.Settings.Count);
            program.PlayAudioSourceScheduleTimelines[0].Timelines.Add(new TimeBlockModelPlayAudioSource
            {
                ControlTargetID = 1, AudioSource = new MessageAudioSource { Id = 5 }, Start = new HourInDay(8 * 3600), End = new HourInDay(8 * 3600 + 15 * 60)
            });
            program.PlayAudioSourceScheduleTimelines[0].Timelines.Add(new TimeBlockModelPlayAudioSource
            {
                ControlTargetID = 1, AudioSource = new OriginAudioSource { Id = 1 }, Start = new HourInDay(12 * 3600)    // one-shot play: no end
            });
            program.ExternalOutputScheduleTimelines[2].Timelines.Add(new TimelineBlockModelControlExternalOutput
            {
                ControlTargetID = 3, Start = new HourInDay(9 * 3600), End = new HourInDay(9 * 3600 + 10 * 60)
            });
            program.VolumeControlScheduleTimelines[0].Timelines.Add(new TimelineBlockModelVolumeControl
            {
                ControlTargetID = 1, Volume = 4, Start = new HourInDay(10 * 3600), End = new HourInDay(11 * 3600)
            });
            program.ControlOtherWELVINIAScheduleTimelines[8].Timelines.Add(new TimeBlockModelControlOtherWELVINIA
            {
                ControlTargetID = 9, AudioSource = new ListAudioSource { Id = 2 }, Start = new HourInDay(13 * 3600), End = new HourInDay(13 * 3600 + 5 * 60)
            });

            byte[] bytes = program.Pack();
            // 1 byte + a 16-byte name + 2 bytes + 5 blocks of 9 bytes = 64.
            Assert.Equal(1 + 16 + 2 + 5 * 9, bytes.Length);
            // Of the 9 block bytes, the third is the source ID and the last six are the start and
            // end hour, minute and second (08:00:00 to 08:15:00).
            Assert.Equal(new byte[] { 1, 1, 5, 8, 0, 0, 8, 15, 0 }, bytes.Skip(19).Take(9).ToArray());
            // The 13:00 block of row 8 is packed last, after the 12:00 one-shot play.
            Assert.Equal(new byte[] { 10, 2, 2, 13, 0, 0, 13, 5, 0 }, bytes.Skip(19 + 4 * 9).ToArray());

            var read = new WELVINIAProgram();
            read.UnPack(bytes, 0);
            Assert.Equal("P2", read.Name);
            var plays = read.PlayAudioSourceScheduleTimelines[0].Timelines.Cast<TimeBlockModelPlayAudioSource>().ToList();
            Assert.Equal("MSG005 08:00:00-08:15:00", plays[0].AudioSource.IDStr + " " + plays[0].Start + "-" + plays[0].End);
            Assert.Equal("ORG1", plays[1].AudioSource.IDStr);
            // The one-shot play has no end after the round trip.
            Assert.Null(plays[1].End);
            Assert.Equal("09:00:00", read.ExternalOutputScheduleTimelines[2].Timelines.Single().Start.ToString());
            Assert.Equal(4, ((TimelineBlockModelVolumeControl)read.VolumeControlScheduleTimelines[0].Timelines.Single()).Volume);
            var other = (TimeBlockModelControlOtherWELVINIA)read.ControlOtherWELVINIAScheduleTimelines[8].Timelines.Single();
            Assert.Equal("LIST02", other.AudioSource.IDStr);
            Assert.Equal(bytes, read.Pack());
            // 18 bytes are shorter than the 19-byte header, so UnPack throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => read.UnPack(new byte[18], 0));
            // A play block whose first byte is 0 is refused.
            Assert.Throws<NotSupportedException>(() => new TimeBlockModelPlayAudioSource().UnPack(new byte[] { 0, 1, 5, 8, 0, 0, 8, 15, 0 }, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => new TimeBlockModelControlOtherWELVINIA().GetKind(10));

            // the row starts at 05:00 (change time 05:30, one-hour slots): a block 04:50-05:20 is cut at 05:00
            StartTimeTimelineRow.Duration = 60;
            StartTimeTimelineRow.SetChangeTime(new HourInDay(5 * 3600 + 30 * 60));
            Assert.Equal("05:00:00", StartTimeTimelineRow.StartTimes.ToString());
            TimeBlockModel[] blocks =
            {
                new TimeBlockModelPlayAudioSource { Start = new HourInDay(4 * 3600 + 50 * 60), End = new HourInDay(5 * 3600 + 20 * 60) },
                new TimelineBlockModelControlExternalOutput { Start = new HourInDay(4 * 3600 + 50 * 60), End = new HourInDay(5 * 3600 + 20 * 60) },
                new TimelineBlockModelVolumeControl { Volume = 2, Start = new HourInDay(4 * 3600 + 50 * 60), End = new HourInDay(5 * 3600 + 20 * 60) },
                new TimeBlockModelControlOtherWELVINIA { Start = new HourInDay(4 * 3600 + 50 * 60), End = new HourInDay(5 * 3600 + 20 * 60) },
            };
            foreach (var cut in blocks)
            {
                cut.GetChilds();
                // Each block kind is cut at the 05:00 row start into two children, and each child
                // points back to its block.
                Assert.Equal("04:50:00-05:00:00 05:00:00-05:20:00", string.Join(" ", cut.Childs.Select(c => c.Start + "-" + c.End)));
                Assert.All(cut.Childs, c => Assert.Same(cut, c.Parent));
            }

            // a block over midnight that does not pass the change time stays whole
            var night = new TimelineBlockModelControlExternalOutput { Start = new HourInDay(23 * 3600), End = new HourInDay(2 * 3600) };
            // 23:00 to 02:00 wraps midnight without reaching 05:00, so it stays one child.
            night.GetChilds();
            Assert.Equal("23:00:00-02:00:00", string.Join(" ", night.Childs.Select(c => c.Start + "-" + c.End)));

            // a whole-day block (start = end) on a row starting at 00:00 covers 00:00-24:00
            StartTimeTimelineRow.Duration = 0;
            StartTimeTimelineRow.SetChangeTime(new HourInDay(0));
            var allDay = new TimeBlockModelPlayAudioSource { Start = new HourInDay(6 * 3600), End = new HourInDay(6 * 3600) };
            allDay.GetChilds();
            // Start equal to end means the whole day, so with the row starting at 00:00 there is
            // one child from 00:00 to 24:00.
            Assert.Equal("00:00:00-24:00:00", string.Join(" ", allDay.Childs.Select(c => c.Start + "-" + c.End)));
        }
    }
}
