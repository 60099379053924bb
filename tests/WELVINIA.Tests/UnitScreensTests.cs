/*
 * Runs the App's unit-setting, remote-control and system-setting models against a DMRUnitStandIn
 * hosted in-process, with each test building its own instance and temporary folder. The
 * constructor points the shared DevicePT340.Instance at that unit, so every model under test and
 * every session built by Upload reaches it with the device's current login. Uploads are
 * single-transaction WELVINIASession objects run by Authentication.Authenticate. Within a test the
 * steps depend on each other: what one step uploads is what a later download reads back, so their
 * order matters.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DeviceStandIn;
using WELVINIA.App.Model;
using WELVINIA.App.Services;
using WELVINIA.App.Utilities;
using WELVINIA.App.ViewModel.UnitSetting;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Infrastructure.Utilities.Network;
using Xunit;

// the App's models all talk to the one Device of DeviceFactory.CreateDevice(), which each test class
// points at its own stand-in: test classes must not run in parallel
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WELVINIA.Tests
{
    /// <summary>
    /// The App's unit-setting, remote-control and system-setting screens (003): their models and the
    /// view-model code that runs without WPF, against the unit's stand-in hosted in-process.
    /// The models talk to DeviceFactory.CreateDevice(): the PT340 of the configuration.
    /// </summary>
    public class UnitScreensTests : IDisposable
    {
        private const string User = "admin";
        private const string Password = "secret";

        private readonly string dir = Path.Combine(Path.GetTempPath(), "UnitScreensTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Port 0 is passed in and the real listening port is read back through standIn.Port. The
        /// user and password given here are the login the device must present.
        /// </summary>
        private readonly DMRUnitStandIn standIn = new DMRUnitStandIn(0, (byte)ModelDevice.PT340, User, Password);
        /// <summary>
        /// A process-wide instance that ProgramSettingTests also rewires, which is why parallel
        /// test runs are turned off for the assembly.
        /// </summary>
        private readonly Device device = DevicePT340.Instance;

        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh unit and folder.
        /// The device is rewired each time, which also undoes the login that Job2 changes.
        /// </summary>
        public UnitScreensTests()
        {
            Directory.CreateDirectory(dir);
            device.IP = "127.0.0.1";
            device.Port = standIn.Port;
            device.UserName = User;
            device.Password = Password;
        }

        /// <summary>
        /// The unit is shut down before its folder is removed. The delete is recursive because
        /// tests leave files in it.
        /// </summary>
        public void Dispose()
        {
            standIn.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// What an upload command of a screen runs once its confirm box (WPF) said yes
        /// </summary>
        private Result Upload(CommandPair command, CommandAction action, WELVINIASettingBaseClass setting)
        {
            // The credentials are read from the device at call time, so a login change made on the
            // device affects only the sessions built after it.
            WELVINIASession session = new WELVINIASession(device.UserName, device.Password, device);
            session.AddTransaction(command, action, setting);
            return Authentication.Authenticate(session);
        }

        /// <summary>
        /// The 24 programs the program screen starts with, with one year of holidays
        /// </summary>
        private static WELVINIAProgramSetting Programs()
        {
            // A new setting is built on every call. Job4 compares names taken from two separate
            // calls, so it relies on the builder producing the same names each time.
            WELVINIAProgramSetting programs = new WELVINIAProgramSettingBuilder().Setting;
            // Replaces the builder's holidays with those of the single year 2015 (first and last
            // year are both 2015).
            programs.HolidayScheduleDatas = new HolidayScheduleData(new HolidayBuilder().BuildHolidaysForYears(2015, 2015));
            return programs;
        }

        [Fact]
        public void Job2_UnitSettings_DownloadAllOnOpen_UploadEachPart()
        {
            // MainViewModel.UnitSettingCommand: the view model downloads everything and builds the tabs
            bool? opened = null;
            // opened starts as null. Assert.True fails on a null as well as on false, so the check
            // also catches a callback that was never invoked.
            WELVINIAUnitSettingViewModel screen = new WELVINIAUnitSettingViewModel(ok => opened = ok);
            Assert.True(opened);
            // The tab order matters below: index 0 is cast to the network tab and index 3 to the
            // version tab.
            Assert.Equal(new[] { typeof(WELVINIANetworkViewModel), typeof(DMRNTPSettingViewModel), typeof(WELVINIAUserInfoSettingViewModel), typeof(WELVINIAVersionUnitViewModel) },
                screen.WorkspacesControls.Select(tab => tab.GetType()));
            WELVINIANetworkViewModel network = (WELVINIANetworkViewModel)screen.WorkspacesControls[0];
            // The unit reports the TCP port it actually listens on, so the expected value is
            // standIn.Port rather than a fixed number.
            Assert.Equal(new object[] { "00:1B:2C:3D:4E:5F", "127.0.0.1", standIn.Port, "127.0.0.1" },
                new object[] { network.MACAddress, network.DHCPSetting.IPAddressModel.IPAddress.ToString(), network.TCPSetting.Port, network.DNSSetting.DNSPrimaryModel.IPAddress.ToString() });
            Assert.Equal("01.00.00", ((WELVINIAVersionUnitViewModel)screen.WorkspacesControls[3]).VersionInfo.APLVersion);

            // each tab edits the setting it is given; DHCP on empties the IP boxes and keeps the unit's address
            WELVINIAUnitSettingModel model = new WELVINIAUnitSettingModel();
            Assert.Equal(Result.OK, model.DownloadSetting());
            // SpeedAndDuplex 2 set here is what later comes back as DefaultCommunicationSpeed 2
            // once equipment.UploadSettingData has been uploaded.
            WELVINIAEquipmentDownloadSettingViewModel equipment = new WELVINIAEquipmentDownloadSettingViewModel(model.DownloadSettingData) { DHCPSetting = 1, SpeedAndDuplex = 2 };
            Assert.Equal(new[] { "", "", "", "" }, new[] { equipment.IPAddressModel.IPAddress1, equipment.IPAddressModel.IPAddress2, equipment.IPAddressModel.IPAddress3, equipment.IPAddressModel.IPAddress4 });
            // The secondary DNS is filled one octet box at a time. The reopened download expects
            // these boxes joined as 10.0.0.2.
            DMRDNSSettingViewModel dns = new DMRDNSSettingViewModel(model.DNSSetting, true);
            dns.DNSSecondaryModel.IPAddress1 = "10";
            dns.DNSSecondaryModel.IPAddress2 = "0";
            dns.DNSSecondaryModel.IPAddress3 = "0";
            dns.DNSSecondaryModel.IPAddress4 = "2";
            // These view models are not kept. Their setters write straight into the model's
            // setting objects, and those objects are what gets uploaded below.
            new DMRTCPSettingViewModel(model.TCPSetting).Port = 40001;
            new DMRNTPSettingViewModel(model.NTPSetting, true) { NTPServerAddress = "ntp.example.jp", Port = 1123 };
            new WELVINIAUserInfoSettingViewModel(model.UserInfoSetting) { Name = "operator", Passwords = "newpass" };
            WELVINIAEquipmentUploadSetting edited = new WELVINIAEquipmentUploadSetting();
            // This setting is never uploaded. It only checks that the upload view model writes
            // through to the object it was given, so its speed of 3 never reaches the unit.
            new WELVINIAEquipmentUploadSettingViewModel(edited) { DHCPSetting = 1, DefaultCommunicationSpeed = 3, Name = "unit" };
            Assert.Equal(new object[] { (byte)1, (byte)3, "unit" }, new object[] { edited.DHCPSetting, edited.DefaultCommunicationSpeed, edited.Name });

            // the upload commands' sessions
            Assert.Equal(Result.OK, Upload(CommandPairs.WELVINIA_EQU_SET, CommandAction.Upload, equipment.UploadSettingData));
            Assert.Equal(Result.OK, Upload(CommandPairs.WELVINIA_EQU_DNS, CommandAction.Set, model.DNSSetting));
            Assert.Equal(Result.OK, Upload(CommandPairs.WELVINIA_EQU_TCPIP, CommandAction.SEND, model.TCPSetting));
            Assert.Equal(Result.OK, Upload(CommandPairs.WELVINIA_EQU_NTP, CommandAction.Upload, model.NTPSetting));
            Assert.Equal(Result.OK, Upload(CommandPairs.WELVINIA_EQU_USERINFO, CommandAction.SEND, model.UserInfoSetting));
            // The user-info upload changed the unit's login, so the reopened download logs in with
            // the account that was just sent.
            device.UserName = model.UserInfoSetting.UserID;
            device.Password = model.UserInfoSetting.Password;

            // reopened with the new login: what the unit took; the PC's unit address is the network screen's
            // (NetworkSettingViewModel sets the device), and the stand-in keeps listening on its port
            WELVINIAUnitSettingModel reopened = new WELVINIAUnitSettingModel();
            Assert.Equal(Result.OK, reopened.DownloadSetting());
            Assert.Equal(new object[] { (byte)1, "127.0.0.1", (byte)2, "10.0.0.2", 40001, "ntp.example.jp:1123", "operator/newpass" },
                new object[] { reopened.DownloadSettingData.DHCPSetting, reopened.DownloadSettingData.IPAddress.ToString(), reopened.DownloadSettingData.DefaultCommunicationSpeed,
                    reopened.DNSSetting.SecondaryAddress.ToString(), reopened.TCPSetting.Port, reopened.NTPSetting.NTPServerAddress + ":" + reopened.NTPSetting.Port,
                    reopened.UserInfoSetting.UserID + "/" + reopened.UserInfoSetting.Password });
        }

        [Fact]
        public void Job3_RemoteControl_LoadPlayStopVolumeProgramRunAndUnitInfo()
        {
            WELVINIAProgramSetting programs = Programs();
            // Puts a program file on the unit so that LoadData has program names to read back.
            Assert.Equal(Result.OK, Upload(CommandPairs.WELVINIA_FILE_PRGDATA, CommandAction.FILE_PUT_DATA, programs));

            // MainViewModel.RemoteControlCommand: the view model loads all on open; no audio setting on the unit is no error
            WELVINIARemoteControlModel model = new WELVINIARemoteControlModel();
            Assert.Equal(Result.OK, model.LoadData(UpdateType.AllData));
            Assert.Equal(programs.Programs.Skip(1).Select(p => p.Name), model.ProgramSettings.Programs.Skip(1).Select(p => p.Name));
            // Nothing has uploaded an audio setting, yet LoadData still returned OK.
            Assert.Null(model.AudioSettings);
            // The unit's starting state before any control: execution status 1, playback status 1,
            // volume 25.
            Assert.Equal(new byte[] { 1, 1, 25 }, new[] { model.ProgramExecutionStatusSetting.ExecutionStatus, model.ProgramExecutionStatusSetting.PlaybackStatus, model.VolumeDownloadSetting.VolumeLevel });

            // PlayCommand: origin sound 2; StopCommand
            model.ControlPlaybackStatusSetting = new WELVINIAControlPlaybackStatusSetting { AudioSourceKind = 3, AudioSourceID = 2, PlaybackStatus = 0 };
            // Play sends audio source kind 3 with ID 2 and playback status 0. The refreshed status
            // then reports all three values back.
            Assert.Equal(Result.OK, model.Play());
            Assert.Equal(new byte[] { 0, 3, 2 }, new[] { model.ProgramExecutionStatusSetting.PlaybackStatus, model.ProgramExecutionStatusSetting.AudioSourceKind, model.ProgramExecutionStatusSetting.AudioSourceID });
            // Kind 3 with ID 2 resolves to an OriginAudioSource with Id 2, compared here by its
            // Name.
            Assert.Equal(new OriginAudioSource { Id = 2 }.Name, model.AudioSource.Name);
            model.ControlPlaybackStatusSetting = new WELVINIAControlPlaybackStatusSetting { PlaybackStatus = 1 };
            Assert.Equal(Result.OK, model.Stop());
            Assert.Equal(1, model.ProgramExecutionStatusSetting.PlaybackStatus);

            // ExecuteCommand (volume), ChangeCommand (today's program), ChangestatusCommand (run)
            model.VolumeSetting.VolumeLevel = 30;
            // Execution sends VolumeSetting, and the refreshed VolumeDownloadSetting reports 30
            // back instead of the starting 25.
            Assert.Equal(Result.OK, model.Execution());
            Assert.Equal(30, model.VolumeDownloadSetting.VolumeLevel);
            model.ChangeTodayProgramSetting.ProgramID = 3;
            Assert.Equal(Result.OK, model.ChangeProgram());
            // Program ID 3 maps to index 3 of the uploaded program list.
            Assert.Equal(programs.Programs[3].Name, model.ProgramExecutionStatusSetting.ProgramName);
            Assert.Equal(Result.OK, model.ChangeStatus(new WELVINIAControlExecutionStatusSetting { ExecutionStatus = 0 }));
            Assert.Equal(0, model.ProgramExecutionStatusSetting.ExecutionStatus);

            // InitInfoCommand: UnitInfoViewModel downloads through WELVINIAUnitInfoModel (its login check needs WPF)
            WELVINIAUnitInfoModel info = new WELVINIAUnitInfoModel();
            Assert.Equal(Result.OK, info.DownloadSetting());
            // Each test has a fresh unit, so the NTP values here are the unit's starting ones
            // (port 123), not the values Job2 uploaded.
            Assert.Equal(new object[] { "01.00.00", "00:1B:2C:3D:4E:5F", standIn.Port, "127.0.0.1:123", "127.0.0.1" },
                new object[] { info.VersionInfo.APLVersion, info.EquipmentDownloadSetting.MACAddress.ToString(), info.TCPSetting.Port,
                    info.DMRNTPSetting.NTPServerAddress + ":" + info.DMRNTPSetting.Port, info.DNSSetting.PrimaryAddress.ToString() });
        }

        [Fact]
        public void Job4_SystemSettings_EditSaveUploadCsvAndProgramNames()
        {
            // MainViewModel.OpenSystemSettingCommand: the model of the configured unit
            WELVINIASystemSettingModel model = WELVINIASystemSettingModelFactory.CreateSystemSettingModel(device);
            // For the configured PT340 model the factory produces 8 external inputs and 2 function
            // keys.
            Assert.Equal(new[] { 8, 2 }, new[] { model.ExternalControlInputExtends.Count, model.FunctionAssignmentExtends.Count });
            model.WELVINIASystemSetting.TimeAdjustMethod = 3;
            model.ExternalControlOutputNames[0].Name = "Bell";
            ExternalControlInputExtend input = model.ExternalControlInputExtends[0];
            // Picking index 4 of the list selects origin sound Id 5, and its name is written
            // through to ExternalControlInput.AudioSourceName.
            input.AudioSourceExtend = input.AudioSourceExtends[4];
            Assert.Equal(new OriginAudioSource { Id = 5 }.Name, input.ExternalControlInput.AudioSourceName);

            // LoadprogramCommand: program names for the function keys
            string programFile = Path.Combine(dir, "programs.mpg");
            File.WriteAllBytes(programFile, Programs().Pack());
            model.LoadProgram(programFile);
            FunctionAssignmentExtend function = model.FunctionAssignmentExtends[0];
            function.SelectItemAssignmentFunction = function.AssignmentFunctions.First(f => f.Key == typeof(WELVINIAProgram));
            // Target index 2 resolves to the name of Programs[3], so the targets list is offset by
            // one from the program list.
            function.Target = function.Targets[2];
            Assert.Equal(Programs().Programs[3].Name, function.FunctionAssignment.TargetName);

            // SaveCommand, UploadCommand; DownloadCommand unpacks through WPF's Dispatcher: the unit's copy is read raw
            string file = Path.Combine(dir, "system.msy");
            Assert.True(model.Save(file));
            // The saved file is exactly the packed setting bytes, with nothing added before or
            // after them.
            Assert.Equal(model.WELVINIASystemSetting.Pack(), File.ReadAllBytes(file));
            Assert.Equal(Result.OK, model.UploadSetting(file));
            WELVINIASession download = new WELVINIASession(device.UserName, device.Password, device);
            download.AddTransaction(CommandPairs.WELVINIA_FILE_SYSTEMSET, CommandAction.WELVINIA_COMMAND_ACTION_GET, null);
            // Record.Exception keeps anything thrown by Process from failing the test. Only the
            // raw response data stored on the transaction is checked.
            Record.Exception(() => download.Process());
            // The unit returns byte for byte the file that UploadSetting sent.
            Assert.Equal(File.ReadAllBytes(file), download.Transactions[0].ResponseCommand.Data);

            // SaveCSVCommand
            string csv = Path.Combine(dir, "system.csv");
            Assert.True(model.SaveFileCSV(csv));
            string text = File.ReadAllText(csv, Encoding.GetEncoding("shift_jis"));
            // TimeAdjustMethod 3, set above, appears in the CSV as NTP.
            Assert.Contains("時刻補正手段, NTP", text);
            // Output 1 carries the name Bell, which was given to ExternalControlOutputNames[0].
            Assert.Contains("1,Bell", text);
        }
    }
}
