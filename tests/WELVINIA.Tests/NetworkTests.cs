using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DeviceStandIn;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Client;
using WELVINIA.Framework.Network.Command;
using WELVINIA.Framework.Network.Command.Request;
using WELVINIA.Framework.Network.Command.Request.Download;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Exception;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Infrastructure.Converter;
using Xunit;

namespace WELVINIA.Tests
{
    /// <summary>
    /// The network part (002): sessions built as the App builds them, against the DMR unit's stand-in
    /// hosted in-process on a free port.
    /// </summary>
    public class NetworkTests : IDisposable
    {
        private const string User = "admin";
        private const string Password = "secret";

        private readonly DMRUnitStandIn standIn = new DMRUnitStandIn(0, (byte)ModelDevice.PT340, User, Password);
        private readonly Device device;

        public NetworkTests()
        {
            device = DeviceFactory.CreateDevice(DevicePT340.Instance);
            device.IP = "127.0.0.1";
            device.Port = standIn.Port;
            device.UserName = User;
            device.Password = Password;
        }

        public void Dispose()
        {
            standIn.Dispose();
        }

        private WELVINIASession Session()
        {
            return new WELVINIASession(device.UserName, device.Password, device);
        }

        private static T Output<T>(WELVINIASession session, int index) where T : WELVINIASettingBaseClass
        {
            return (T)session.Transactions[index].OutputSetting;
        }

        [Fact]
        public void Login_SeedAndHash_WrongPasswordRefused()
        {
            // WELVINIAUnitInfoModel: the versions, after SEED and HASHCOMP
            WELVINIASession session = Session();
            session.AddTransaction(CommandPairs.WELVINIA_VER_VERSIONINFO, CommandAction.REQUEST);
            session.Process();
            Assert.Equal(0, session.Transactions[0].ExecutionResult);
            Assert.Equal("01.00.00", Output<WELVINIAVersionInfoSetting>(session, 0).APLVersion);

            WELVINIASession wrong = new WELVINIASession(User, "wrong", device);
            wrong.AddTransaction(CommandPairs.WELVINIA_VER_VERSIONINFO, CommandAction.REQUEST);
            Assert.Throws<HashValueMismatchingException>(() => wrong.Process());
        }

        [Fact]
        public void UnitSettings_UploadThenDownload()
        {
            // the unit-setting screens upload, WELVINIAUnitSettingModel downloads
            WELVINIASession upload = Session();
            upload.AddTransaction(CommandPairs.WELVINIA_EQU_SET, CommandAction.Upload, new WELVINIAEquipmentUploadSetting
            {
                DHCPSetting = 1,
                IPAddress = new IPAddressBytes("192.168.1.20"),
                SubnetMask = new IPAddressBytes("255.255.255.0"),
                DefaultGateway = new IPAddressBytes("192.168.1.1"),
                DefaultCommunicationSpeed = 2
            });
            upload.AddTransaction(CommandPairs.WELVINIA_EQU_DNS, CommandAction.Set, new DMRDNSSetting
            {
                DNSMode = 1,
                PrimaryAddress = new IPAddressBytes("192.168.1.2"),
                SecondaryAddress = new IPAddressBytes("192.168.1.3")
            });
            upload.AddTransaction(CommandPairs.WELVINIA_EQU_NTP, CommandAction.Upload, new DMRNTPSetting { NTPServerAddress = "192.168.1.4", Port = 1123 });
            upload.AddTransaction(CommandPairs.WELVINIA_EQU_TCPIP, CommandAction.SEND, new DMRTCPSetting { Port = 40001 });
            upload.AddTransaction(CommandPairs.WELVINIA_EQU_UNITADDR, CommandAction.SEND, new WELVINIAUnitAddressSetting { UnitAddressNo = 3 });
            upload.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.SEND, new WELVINIAVolumeSetting { VolumeLevel = 40 });
            upload.AddTransaction(CommandPairs.WELVINIA_EQU_USERINFO, CommandAction.SEND, new WELVINIAUserInfoSetting { UserID = "operator", Password = "newpass" });
            upload.Process();
            Assert.All(upload.Transactions, t => Assert.Equal(0, t.ExecutionResult));

            // the App logs in with the new user info from then on
            device.UserName = "operator";
            device.Password = "newpass";
            WELVINIASession download = Session();
            download.AddTransaction(CommandPairs.WELVINIA_EQU_SET, CommandAction.ACTION_GET);
            download.AddTransaction(CommandPairs.WELVINIA_EQU_DNS, CommandAction.ACTION_GET);
            download.AddTransaction(CommandPairs.WELVINIA_EQU_NTP, CommandAction.ACTION_GET);
            download.AddTransaction(CommandPairs.WELVINIA_EQU_TCPIP, CommandAction.ACTION_GET);
            download.AddTransaction(CommandPairs.WELVINIA_EQU_UNITADDR, CommandAction.ACTION_GET);
            download.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.RESPONSE);
            download.AddTransaction(CommandPairs.WELVINIA_EQU_USERINFO, CommandAction.ACTION_GET);
            download.Process();

            WELVINIAEquipmentDownloadSetting equipment = Output<WELVINIAEquipmentDownloadSetting>(download, 0);
            Assert.Equal(new object[] { (byte)1, "192.168.1.20", "255.255.255.0", "192.168.1.1", (byte)2 },
                new object[] { equipment.DHCPSetting, equipment.IPAddress.ToString(), equipment.SubnetMask.ToString(), equipment.DefaultGateway.ToString(), equipment.DefaultCommunicationSpeed });
            DMRDNSSetting dns = Output<DMRDNSSetting>(download, 1);
            Assert.Equal(new object[] { (byte)1, "192.168.1.2", "192.168.1.3" }, new object[] { dns.DNSMode, dns.PrimaryAddress.ToString(), dns.SecondaryAddress.ToString() });
            Assert.Equal("192.168.1.4:1123", Output<DMRNTPSetting>(download, 2).NTPServerAddress + ":" + Output<DMRNTPSetting>(download, 2).Port);
            Assert.Equal(40001, Output<DMRTCPSetting>(download, 3).Port);
            Assert.Equal(3, Output<WELVINIAUnitAddressSetting>(download, 4).UnitAddressNo);
            Assert.Equal(40, Output<WELVINIAVolumeDownloadSetting>(download, 5).VolumeLevel);
            Assert.Equal("operator/newpass", Output<WELVINIAUserInfoSetting>(download, 6).UserID + "/" + Output<WELVINIAUserInfoSetting>(download, 6).Password);
        }

        [Fact]
        public void FileSettings_UploadThenDownload()
        {
            // programs 0..24 and one schedule per day, as WELVINIAProgramSettingBuilder makes them
            WELVINIAProgramSetting programs = new WELVINIAProgramSetting
            {
                Programs = new ObservableCollection<WELVINIAProgram> { Constant.NO_PRGRAM },
                WeeklySchedules = new ObservableCollection<int> { 1, 2, 2, 2, 2, 2, 1 },
                Schedules = new ObservableCollection<WELVINIAScheduleModel>(),
                HolidayScheduleDatas = new HolidayScheduleData(new HolidayBuilder().BuildHolidaysForYears(2015, 2015))
            };
            for (byte id = 1; id < 25; id++)
            {
                WELVINIAProgram program = new WELVINIAProgram { ID = id, Name = "P" + id };
                program.CreateNewSetting();
                programs.Programs.Add(program);
            }
            for (DateTime day = DateTimeConstant.StartDate; day <= DateTimeConstant.EndDate; day = day.AddDays(1))
            {
                programs.Schedules.Add(new WeeklySchedule { Date = day, Program = programs.Programs[0] });
            }
            WELVINIASystemSetting system = new WELVINIASystemSetting
            {
                TimeAdjustMethod = 3,
                ExternalControlInputs = Enumerable.Range(1, 8).Select(i => new ExternalControlInput { Id = i, Name = "IN" + i }).ToList(),
                ExternalControlOutputNames = new ObservableCollection<ExternalControlOutput>(Enumerable.Range(1, 10).Select(i => new ExternalControlOutput { Id = i, Name = "OUT" + i })),
                FunctionAssignments = Enumerable.Range(1, 3).Select(i => new FunctionAssignment { Id = i, Name = "F" + i }).ToList()
            };

            // WELVINIAProgramSettingModel.UploadSettingWithTodayProrgam, WELVINIASystemSettingModel.UploadSetting
            WELVINIASession upload = Session();
            upload.AddTransaction(CommandPairs.WELVINIA_FILE_PRGDATA, CommandAction.FILE_PUT_DATA, programs);
            upload.AddTransaction(CommandPairs.WELVINIA_FILE_PRGTODAYDATA, CommandAction.FILE_PUT_DATA, new WELVINIATodayProgramSetting { Program = programs.Programs[3] });
            upload.AddTransaction(CommandPairs.WELVINIA_FILE_SYSTEMSET, CommandAction.WELVINIA_COMMAND_ACTION_SET, system);
            upload.Process();
            // TodayProgramSettingModel.UploadSetting: today's program alone
            WELVINIASession today = Session();
            today.AddTransaction(CommandPairs.WELVINIA_FILE_PRGTODAYDATA, CommandAction.SEND, new WELVINIATodayProgramSetting { Program = programs.Programs[5] });
            today.Process();

            WELVINIASession download = Session();
            download.AddTransaction(CommandPairs.WELVINIA_FILE_PRGDATA, CommandAction.FILE_GET_DATA);
            download.AddTransaction(CommandPairs.WELVINIA_FILE_PRGTODAYDATA, CommandAction.RESPONSE, null);
            download.Process();
            WELVINIAProgramSetting programsRead = Output<WELVINIAProgramSetting>(download, 0);
            Assert.Equal(programs.Programs.Skip(1).Select(p => p.Name), programsRead.Programs.Skip(1).Select(p => p.Name));
            Assert.Equal(programs.Schedules.Count, programsRead.Schedules.Count);
            Assert.Equal("P5", Output<WELVINIATodayProgramSetting>(download, 1).Program.Name);

            // WELVINIASystemSettingModel.DownloadSetting; UnPack calls WPF's Dispatcher, which Mono lacks:
            // the downloaded data is compared with the uploaded one instead
            WELVINIASession systemDownload = Session();
            systemDownload.AddTransaction(CommandPairs.WELVINIA_FILE_SYSTEMSET, CommandAction.WELVINIA_COMMAND_ACTION_GET, null);
            Exception unpack = Record.Exception(() => systemDownload.Process());
            Assert.True(unpack == null || unpack is MissingMethodException, unpack == null ? "" : unpack.ToString());
            Assert.Equal(upload.Transactions[2].RequestCommand.Data, systemDownload.Transactions[0].ResponseCommand.Data);
        }

        [Fact]
        public void SDMessage_UploadStatusDownloadDelete()
        {
            // an odd-length WAV as SD message 7 of the audio setting
            string folder = Path.Combine(Path.GetTempPath(), "NetworkTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string wav = Path.Combine(folder, "bell.wav");
            AudioLibraryTests.WriteWav(wav, 8000, 1, 8, 1001.5 / 8000);
            byte[] wavBytes = File.ReadAllBytes(wav);
            Assert.Equal(1, wavBytes.Length % 2);
            DMRSDMessage message = new DMRSDMessage(new WELVINIAAudioFile { Name = "bell.wav", Path = wav }, 7);
            WELVINIAAudioSetting audio = new WELVINIAAudioSetting();
            for (int i = 1; i <= 255; i++)
            {
                audio.SDMessages.Add(i == 7 ? message : new DMRSDMessage(i) { Name = "SDﾒｯｾｰｼﾞ" + i.ToString("000") });
            }
            for (int p = 1; p <= 50; p++)
            {
                audio.PlayLists.Add(new WELVINIAPlayList(p) { Name = "ﾌﾟﾚｲﾘｽﾄ" + p.ToString("00") });
            }

            // WELVINIAAudioSettingModel.UploadSetting: each upload after an SD capacity check
            WELVINIASession upload = new WELVINIASessionAudioUploading(device.UserName, device.Password, device);
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.EXECUTE);
            upload.AddTransaction(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE, CommandAction.SET, audio);
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.EXECUTE);
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.SET, new WELVINIASoundSourceSetting(message));
            upload.Process();
            Assert.All(upload.Transactions, t => Assert.Equal(0, t.ExecutionResult));

            // WELVINIAAudioSettingModel.DownloadSetting: the audio setting, the SD status, then each WAV on the unit
            string downloadPath = Path.Combine(folder, "download", "audio.mrd");
            Directory.CreateDirectory(Path.GetDirectoryName(downloadPath));
            WELVINIASessionAudioSettingDownloadAllcs download = new WELVINIASessionAudioSettingDownloadAllcs(device.UserName, device.Password, device, downloadPath);
            download.AddTransaction(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE, CommandAction.GET);
            download.AddTransaction(CommandPairs.WELVINIA_SD_WAVSTATUS, CommandAction.EXECUTE);
            download.Process();
            Assert.Equal(message.Name, download.AudioSetting.SDMessages[6].Name);
            Assert.Equal(0, download.AudioSourceInfoListSetting.SourceExistenceStatus[6]);
            Assert.Equal(2, download.AudioSourceInfoListSetting.SourceExistenceStatus[5]);
            Assert.Single(download.AudioFileDownloadTransactions);
            Assert.Equal(wavBytes, File.ReadAllBytes(Path.GetDirectoryName(downloadPath) + "\\" + "MSG007.wav"));

            // SDMessageGridViewModel delete, then the SD status and free space
            WELVINIASession delete = Session();
            delete.AddTransaction(CommandPairs.WELVINIA_SOUND_DEL, CommandAction.UPLOAD, new WELVINIASoundSourceDownloadSetting(message));
            delete.AddTransaction(CommandPairs.WELVINIA_SD_WAVSTATUS, CommandAction.EXECUTE);
            delete.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.EXECUTE);
            delete.Process();
            Assert.Equal(2, Output<WELVINIAAudioSourceInfoListSetting>(delete, 1).SourceExistenceStatus[6]);
            Assert.Equal(standIn.Unit.SDCardCapacity, Output<DMRSDCardCapacitySetting>(delete, 2).FreeSpace);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void UnitErrors_IgnoredOnlyWhenAsked_SDCapacityCheckedBeforeSending()
        {
            // WELVINIARemoteControlModel.LoadData ignores the unit's errors (but 4, 5, 7): no program data uploaded yet
            WELVINIASession load = Session();
            load.IsThrowNetworkException = false;
            load.AddTransaction(CommandPairs.WELVINIA_FILE_PRGDATA, CommandAction.RESPONSE);
            load.AddTransaction(CommandPairs.WELVINIA_STAT_GETSTATUS, CommandAction.REQUEST);
            load.Process();
            Assert.Equal(new byte[] { UnitNetworkIFExecptionFactory.DATA_ERROR, 0 }, load.Transactions.Select(t => t.ExecutionResult));
            Assert.NotNull(load.Transactions[1].OutputSetting);
            Assert.Null(UnitNetworkIFExecptionFactory.GetExceptionOnError(0));

            WELVINIASession strict = Session();
            strict.AddTransaction(CommandPairs.WELVINIA_FILE_PRGDATA, CommandAction.RESPONSE);
            Assert.Throws<DataErrorException>(() => strict.Process());

            // WELVINIASessionAudioUploading: a WAV larger than the SD card's free space is not sent
            string wav = Path.Combine(Path.GetTempPath(), "NetworkTests-" + Guid.NewGuid().ToString("N") + ".wav");
            AudioLibraryTests.WriteWav(wav, 8000, 1, 8, 0.1);
            standIn.Unit.SDCardCapacity = 100;
            WELVINIASession upload = new WELVINIASessionAudioUploading(device.UserName, device.Password, device);
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.UPLOAD, null);
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.WRITE,
                new WELVINIASoundSourceSetting(new DMRSDMessage(new WELVINIAAudioFile { Name = "big.wav", Path = wav }, 1)));
            Assert.Throws<NotEnoughSDMemoryException>(() => upload.Process());
            Assert.False(File.Exists(Path.Combine(standIn.Unit.SDCardFolder, "MSG001.wav")));
            File.Delete(wav);
        }

        private WELVINIAProgramExecutionStatusSetting RemoteControl(CommandPair command, CommandAction action, WELVINIASettingBaseClass setting)
        {
            // WELVINIARemoteControlModel: the command, then the status and the volume
            WELVINIASession session = Session();
            session.AddTransaction(command, action, setting);
            session.AddTransaction(CommandPairs.WELVINIA_STAT_GETSTATUS, CommandAction.REQUEST);
            session.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.RESPONSE);
            session.Process();
            return Output<WELVINIAProgramExecutionStatusSetting>(session, 1);
        }

        [Fact]
        public void RemoteControl_EachCommandSeenInStatus()
        {
            WELVINIAProgramExecutionStatusSetting status = RemoteControl(CommandPairs.WELVINIA_CHG_CHGSOUND, CommandAction.REQUEST,
                new WELVINIAControlPlaybackStatusSetting { PlaybackStatus = 0, AudioSourceKind = 3, AudioSourceID = 2 });
            Assert.Equal(new byte[] { 0, 3, 2 }, new[] { status.PlaybackStatus, status.AudioSourceKind, status.AudioSourceID });

            status = RemoteControl(CommandPairs.WELVINIA_CHG_CHGSOUND, CommandAction.REQUEST,
                new WELVINIAControlPlaybackStatusSetting { PlaybackStatus = 1, AudioSourceKind = 3, AudioSourceID = 2 });
            Assert.Equal(new byte[] { 1, 0, 0 }, new[] { status.PlaybackStatus, status.AudioSourceKind, status.AudioSourceID });

            status = RemoteControl(CommandPairs.WELVINIA_CHG_PRGTODAYDATA, CommandAction.SEND, new WELVINIAChangeTodayProgramSetting { ProgramID = 5 });
            Assert.Equal(5, status.ProgramID);

            status = RemoteControl(CommandPairs.WELVINIA_CHG_CHGPRGR, CommandAction.REQUEST, new WELVINIAControlExecutionStatusSetting { ExecutionStatus = 0 });
            Assert.Equal(0, status.ExecutionStatus);
            status = RemoteControl(CommandPairs.WELVINIA_CHG_CHGPRGR, CommandAction.REQUEST, new WELVINIAControlExecutionStatusSetting { ExecutionStatus = 1 });
            Assert.Equal(1, status.ExecutionStatus);
        }

        [Fact]
        public void EventLog_NetworkRecordsDecoded()
        {
            RemoteControl(CommandPairs.WELVINIA_CHG_CHGSOUND, CommandAction.REQUEST,
                new WELVINIAControlPlaybackStatusSetting { PlaybackStatus = 0, AudioSourceKind = 3, AudioSourceID = 2 });
            WELVINIASession session = Session();
            session.AddTransaction(CommandPairs.WELVINIA_EQU_TCPIP, CommandAction.ACTION_GET);
            session.AddTransaction(CommandPairs.WELVINIA_EVENT_LOGDATA, CommandAction.Get, null);
            session.Process();

            // WELVINIALogsModel: records K 11, D 3, F 0; command up to "REQ" in 25 bytes, then the number string
            var decoded = Output<WELVINIALogDataSetting>(session, 1).LogDatas
                .Where(l => l.LogDataKNo == 11 && l.LogDataDNo == 3 && l.LogDataFNo == 0)
                .Select(l =>
                {
                    int end = l.AdditionalInfor.IndexOf("REQ") + 3;
                    byte[] bytes = ByteConverter.ConvertStringToByteArray(l.AdditionalInfor.Substring(0, end), 25)
                        .Concat(ByteConverter.ConvertNumberStringToByte(l.AdditionalInfor.Substring(end))).ToArray();
                    CommandLogData header = CommandLogData.PasteLNetworkLogData(bytes);
                    RequestCommand command = (RequestCommand)new RequestCommandFactory().CreateCommand(header.CommandString, header.CommandAction);
                    return new { command, text = command == null ? null : command.GetLogStringFromBinraryData(bytes) };
                }).Where(d => d.command != null).ToList();

            Assert.Contains(decoded, d => d.text == "WELVINIA_CHG_CHGSOUND_REQ" + Environment.NewLine + "再生音源データ ORG2\u008D再生制御 再生");
            Assert.Contains(decoded, d => d.command is TCPIPDownloadRequestCommand && d.text.EndsWith("ポート番号" + standIn.Port));
        }

        [Fact]
        public void ConnectionTest_SucceedsOnUnitFailsOnClosedPort()
        {
            // WELVINIANetworkSettingModel.Connect
            DMRTCPClient client = new DMRTCPClient("127.0.0.1", standIn.Port, 60000);
            client.Connect();
            Assert.True(client.IsConnected);
            client.Disconnect();
            Assert.False(client.IsConnected);

            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            DMRTCPClient refused = new DMRTCPClient("127.0.0.1", closedPort, 60000);
            Assert.ThrowsAny<Exception>(() => refused.Connect());
            Assert.False(refused.IsConnected);
        }
    }
}
