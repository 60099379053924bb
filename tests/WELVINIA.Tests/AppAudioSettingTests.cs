/*
 * Exercises the audio-setting model and the WPF-free view models against an in-process
 * DMRUnitStandIn, one test per screen job. Field initialisers run before the constructor body, so
 * each test instance already has its own temp folder and a listener on a free port when the
 * constructor points the shared DevicePT340.Instance at that port with this class's credentials.
 * Every model call and session in a test therefore reaches that test's own server. A 1.0 s mono
 * bell.wav in the library folder is the file most tests register into SD message slots. Dispose
 * stops the server, which also removes its SD card folder, and then deletes the temp tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DeviceStandIn;
using WELVINIA.App.Model.AudioSetting;
using WELVINIA.App.Utilities;
using WELVINIA.App.ViewModel;
using WELVINIA.App.ViewModel.AudioSetting;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.AudioLibrary;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Exception;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Infrastructure.Behavior.BehaviorWol;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Utilities.Network;
using Xunit;

namespace WELVINIA.Tests
{
    /// <summary>
    /// The App's audio-setting screens (003): WELVINIAAudioSettingModel and the view models whose code runs
    /// without WPF, a test a job; the unit is the stand-in hosted in-process.
    /// On Linux the model's "\\" joins make sibling file names; the tests look where the code looks.
    /// </summary>
    public class AppAudioSettingTests : IDisposable
    {
        /// <summary>
        /// The same user and password go to the server and to the device, so sessions log in with
        /// what the server was created with.
        /// </summary>
        private const string User = "admin";
        private const string Password = "secret";

        private readonly string dir = Path.Combine(Path.GetTempPath(), "AppAudioSettingTests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Port 0 lets the listener pick a free port; the chosen one is read back through
        /// standIn.Port.
        /// </summary>
        private readonly DMRUnitStandIn standIn = new DMRUnitStandIn(0, (byte)ModelDevice.PT340, User, Password);
        private readonly string library;
        private readonly string bell;

        public AppAudioSettingTests()
        {
            // the model talks to DeviceFactory.CreateDevice(): the PT340 of the configuration
            Device device = DevicePT340.Instance;
            // DevicePT340.Instance is one shared object, so these values outlive the test; each
            // new test instance overwrites them with its own server's port.
            device.IP = "127.0.0.1";
            device.Port = standIn.Port;
            device.UserName = User;
            device.Password = Password;

            library = Dir("library");
            bell = Path.Combine(library, "bell.wav");
            // 44100 Hz, mono, 16-bit, 1.0 s: the 1000 ms durations asserted below come from this
            // file.
            AudioLibraryTests.WriteWav(bell, 44100, 1, 16, 1.0);
        }

        public void Dispose()
        {
            standIn.Dispose();
            // The recursive delete removes the library, pc, saved, download and empty subfolders
            // together.
            Directory.Delete(dir, true);
        }

        private string Dir(string name)
        {
            // CreateDirectory also succeeds on an existing folder, and FullName gives the model an
            // absolute path.
            return Directory.CreateDirectory(Path.Combine(dir, name)).FullName;
        }

        private WELVINIAAudioSettingModel NewModel(string libraryPath)
        {
            // The model builds LibraryFiles from this folder, as Job1 checks after a copy.
            return new WELVINIAAudioSettingModel(new WELVINIAFolder { Name = Path.GetFileName(libraryPath), Path = libraryPath });
        }

        [Fact]
        public void Job1_FilesCopiedIntoTheLibraryAreItsFilesInANewSetting()
        {
            // LibraryRegistrationWorkspaceViewModel.CopyFile copies a PC file into the library folder
            string pc = Dir("pc");
            AudioLibraryTests.WriteWav(Path.Combine(pc, "chime.wav"), 44100, 2, 16, 0.5);
            // CopyFile is given a destination folder, not a file name, so chime.wav keeps its name
            // in the library.
            Assert.True(FileHandler.CopyFile(Path.Combine(pc, "chime.wav"), library));

            // The model is created after the copy, so its library list includes both files.
            WELVINIAAudioSettingModel model = NewModel(library);

            // The names are sorted before comparing, so the order in which the folder is listed
            // does not matter.
            Assert.Equal(new[] { "bell.wav", "chime.wav" }, model.LibraryFiles.Select(f => f.Name).OrderBy(n => n));
            Assert.All(model.LibraryFiles, f => Assert.Equal(ValidationWavAudioFile.StatusFile.Valid, f.IsFileValid));
            Assert.All(model.LibraryFiles, f => Assert.Equal(StatusAudioFile.ExistsInLibraryFolder, f.StatusAudioFile));
            // a new PT340 setting: 255 SD messages, 50 playlists of 127 empty slots
            Assert.Equal(255, model.audiosetting.SDMessages.Count);
            // IDs are MSG plus a three-digit slot number counted from 1, so index 254 holds slot
            // 255 and index 2 holds MSG003.
            Assert.Equal("MSG255", model.audiosetting.SDMessages[254].ID);
            Assert.Equal(50, model.audiosetting.PlayLists.Count);
            // An IDInNo of 0 marks an empty slot, so every playlist of a new setting has all 127
            // slots empty.
            Assert.All(model.audiosetting.PlayLists, p => Assert.Equal(127, p.Items.Count(i => i.SDMessage.IDInNo == 0)));
        }

        [Fact]
        public void Job2_TrimRangeFollowsTheTimeListsAndTheCutHasItsLength()
        {
            // AudioTrimmingViewModel: start and end of a 3 s file, edited through the hour/minute/second/0.1 s lists
            string source = Path.Combine(library, "long.wav");
            AudioLibraryTests.WriteWav(source, 44100, 1, 16, 3.0);
            // Time is in milliseconds and is set before Init, so the hour, minute, second and 0.1
            // s lists start from 0 and from 3000.
            TimeTrimmingFileViewModel start = new TimeTrimmingFileViewModel { Duration = TimeSpan.FromSeconds(3) };
            TimeTrimmingFileViewModel end = new TimeTrimmingFileViewModel { Duration = TimeSpan.FromSeconds(3) };
            start.Time = 0;
            end.Time = 3000;
            start.Init();
            end.Init();
            List<double> changes = new List<double>();
            // The handler is subscribed after Init, so the list holds only what the two edits to
            // start raise.
            start.ChangeTimes += () => changes.Add(start.Time);

            // Worked: seconds set to 1 give 1000 ms, then the sub-second list at 500 gives 1500;
            // end, which starts at 3000, drops to 2000 when its seconds become 2.
            start.StartSecond = 1;
            start.StartMilliSecond = 500;
            end.StartSecond = 2;

            Assert.Equal(new[] { 1000.0, 1500.0 }, changes);
            Assert.Equal(2000, end.Time);

            // AudioTrimmingViewModel.TrimmingFile, then the workspace reads the new file
            string output = Path.GetDirectoryName(source) + "\\" + "cut.wav";
            using (AudioFile file = AudioFileFactory.CreateAudioFile(source))
            {
                // The cut keeps the range from 1500 to 2000 ms, so it lasts 500 ms.
                file.Trim(output, TimeSpan.FromMilliseconds(start.Time), TimeSpan.FromMilliseconds(end.Time));
            }
            WELVINIAAudioFile cut = new WELVINIAAudioFile().CreateFileAudio(output);
            // A precision of 0 compares the durations rounded to whole milliseconds.
            Assert.Equal(500, cut.Duration, 0);
            Assert.Equal(ValidationWavAudioFile.StatusFile.Valid, cut.IsFileValid);
        }

        [Fact]
        public void Job3_SDMessagesHoldingAFileAreTheOnesOfferedToPlaylists()
        {
            WELVINIAAudioSettingModel model = NewModel(library);
            // Single holds here because bell.wav is the only file in this test's library.
            WELVINIAAudioFile file = model.LibraryFiles.Single();

            // SDMessageGridViewModel.RegisSDMessage puts the library file into slot 3
            model.audiosetting.SDMessages[2] = new DMRSDMessage(file, 3);
            // GetSDMessageHaveData returns only the messages holding a file, so the 254 empty
            // slots are left out and Single succeeds.
            DMRSDMessage offered = model.GetSDMessageHaveData().Single();
            Assert.Equal("MSG003", offered.ID);
            Assert.Equal("bell.wav", offered.FileName);
            Assert.Equal(1000, offered.Duration, 0);

            // the export copies the message's file into the library under a new name; the message keeps its file
            FileHandler.RenameFile(offered.TargetSource.Path, library, "exported.wav");
            Assert.True(File.Exists(offered.TargetSource.Path));
            Assert.Equal(File.ReadAllBytes(bell), File.ReadAllBytes(Path.Combine(library, "exported.wav")));

            // SDMessageRegistrationWorkSpaceViewModel.ClearSDMessage
            model.audiosetting.SDMessages[2] = new DMRSDMessage(3) { Name = "SDﾒｯｾｰｼﾞ003" };
            Assert.Empty(model.GetSDMessageHaveData());
        }

        [Fact]
        public void Job4_SDMessagesPlacedInAPlaylistAreCountedAndTimed()
        {
            WELVINIAAudioFile file = new WELVINIAAudioFile().CreateFileAudio(bell);
            WELVINIAPlayList playlist = new WELVINIAPlayList(1) { Name = "ﾌﾟﾚｲﾘｽﾄ01" };
            for (int j = 1; j < 128; j++)
            {
                // The 127 slots, ordered 1 to 127, are filled as in a new setting, each with an
                // empty message of IDInNo 0.
                playlist.Items.Add(new DMRSDMessageInPlayList { SDMessage = new DMRSDMessage(0), OrderInPlaylist = j });
            }
            // CreatePlaylistPopupViewModel shows one grid a playlist; the SD messages are dropped on its first slot
            SelectedPlayListGridViewViewModel grid = new SelectedPlayListGridViewViewModel(playlist, new ObservableCollection<CommandViewModel>(), new ObservableCollection<CommandViewModel>(), true);
            ((IDropTarget)grid).Drop(new DropInfo(new List<object> { new DMRSDMessage(file, 5), new DMRSDMessage(file, 2) }, 0));

            Assert.Equal(new[] { 2, 5, 0 }, playlist.Items.Take(3).Select(i => i.SDMessage.IDInNo));
            // A dropped item gets a SilentTime of 10, which Duration counts as 1000 ms of silence.
            Assert.Equal(10, playlist.Items[0].SilentTime);
            Assert.True(playlist.Items[0].SDMessage.IsRegisterInPlaylist);
            Assert.Equal(2, playlist.NumberItemHasData);
            // Worked: 2 × (1000 ms message + 1000 ms silence) = 4000 ms; the empty slots add
            // nothing.
            Assert.Equal(2 * (1000 + 1000), playlist.Duration, 0);   // each message and its 1.0 s of silence
            Assert.Equal(2, grid.NumberSDMessage);                    // the first empty slot
        }

        [Fact]
        public void Job5_LoadAttachesTheWavFilesBesideTheSettingAndCsvIsShiftJis()
        {
            WELVINIAAudioSettingModel saved = NewModel(library);
            saved.audiosetting.SDMessages[0] = new DMRSDMessage(saved.LibraryFiles.Single(), 1);
            // A non-ASCII playlist name checks that multibyte text survives both the Pack/Load
            // round trip and the Shift JIS CSV.
            saved.audiosetting.PlayLists[0].Name = "朝";

            // what Save leaves in the folder: MESSAGE.mrd (Pack) and <ID>.wav of each message holding a file
            string folder = Dir("saved");
            string mrd = Path.Combine(folder, "MESSAGE.mrd");
            File.WriteAllBytes(mrd, saved.audiosetting.Pack());
            // The wav is named after the message ID, MSG001, not after bell.wav, since that is the
            // name Load attaches beside the .mrd file.
            File.Copy(bell, folder + "\\" + "MSG001.wav");

            // The loading model's library is empty, so the attached file can only come from the
            // saved folder.
            WELVINIAAudioSettingModel loaded = NewModel(Dir("empty"));
            Assert.True(loaded.Load(mrd));
            DMRSDMessage first = loaded.audiosetting.SDMessages[0];
            Assert.Equal("MSG001.wav", first.FileName);
            Assert.Equal(folder + "\\" + "MSG001.wav", first.TargetSource.Path);
            Assert.Equal(1000, first.Duration, 0);
            // A file found beside the setting rather than in the library is given the status
            // NeedToBeUpdated.
            Assert.Equal(StatusAudioFile.NeedToBeUpdated, first.StatusAudioFile);
            // No wav was saved for slot 2, so it loads without a TargetSource.
            Assert.Null(loaded.audiosetting.SDMessages[1].TargetSource);
            Assert.Equal("朝", loaded.audiosetting.PlayLists[0].Name);
            // After Load every playlist still has all 127 slots, including the playlists that were
            // never edited.
            Assert.Equal(127, loaded.audiosetting.PlayLists[1].Items.Count);

            string csv = Path.Combine(dir, "audio.csv");
            Assert.True(loaded.SaveCSV(csv));
            // The file must decode with Shift JIS to equal the text that PackCSV builds for the
            // device ID.
            Assert.Equal(loaded.audiosetting.PackCSV(DevicePT340.Instance.ID), File.ReadAllText(csv, Encoding.GetEncoding("shift_jis")));
        }

        [Fact]
        public void Job6_UploadThenDownloadTheSettingWithItsWavFiles_SDCapacityChecked()
        {
            // message 8 is an odd-length wav: sent with its pad byte
            AudioLibraryTests.WriteWav(Path.Combine(library, "odd.wav"), 8000, 1, 8, 1001.5 / 8000);
            byte[] odd = File.ReadAllBytes(Path.Combine(library, "odd.wav"));
            Assert.Equal(1, odd.Length % 2);
            WELVINIAAudioSettingModel model = NewModel(library);
            model.audiosetting.SDMessages[6] = new DMRSDMessage(model.LibraryFiles.Single(f => f.Name == "bell.wav"), 7);
            model.audiosetting.SDMessages[7] = new DMRSDMessage(model.LibraryFiles.Single(f => f.Name == "odd.wav"), 8);
            // The upload sends the setting and both wav files to the server's SD card; the
            // download into another model reads them back.
            Assert.Equal(Result.SUCCESS, model.UploadSetting());

            WELVINIAAudioSettingModel other = NewModel(Dir("empty"));
            string path = Path.Combine(Dir("download"), "MESSAGE.mrd");
            // DownloadSetting writes MESSAGE.mrd at path and each message's wav as <ID>.wav next
            // to it.
            Assert.Equal(Result.SUCCESS, other.DownloadSetting(path));
            DMRSDMessage seventh = other.audiosetting.SDMessages[6];
            Assert.Equal(Path.GetDirectoryName(path) + "\\" + "MSG007.wav", seventh.TargetSource.Path);
            Assert.Equal(File.ReadAllBytes(bell), File.ReadAllBytes(seventh.TargetSource.Path));
            Assert.Equal(ValidationWavAudioFile.StatusFile.Valid, seventh.IsFileValid);
            // Byte-for-byte equality shows that the odd file comes back at exactly its original
            // length.
            Assert.Equal(odd, File.ReadAllBytes(other.audiosetting.SDMessages[7].TargetSource.Path));
            Assert.Null(other.audiosetting.SDMessages[5].TargetSource);
            Assert.True(File.Exists(path));

            // the same upload on a nearly full SD card stops before the wav file (the screen shows the error)
            standIn.Unit.SDCardCapacity = 20000;
            // The transactions run in the order they are added: SD check, setting file, SD check,
            // then message 7's wav.
            WELVINIASession upload = new WELVINIASessionAudioUploading(User, Password, DevicePT340.Instance);
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.EXECUTE);
            upload.AddTransaction(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE, CommandAction.SET, model.audiosetting);
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.EXECUTE);
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.SET, new WELVINIASoundSourceSetting(model.audiosetting.SDMessages[6]));
            // Process reports the shortage by throwing, not through a Result value.
            Assert.Throws<NotEnoughSDMemoryException>(() => upload.Process());
        }

        [Fact]
        public void Job6_RemoteModeUploadsDownloadsAndDeletesOneSDMessage()
        {
            WELVINIAAudioSettingModel model = NewModel(library);
            model.audiosetting.SDMessages[2] = new DMRSDMessage(model.LibraryFiles.Single(), 3);
            // Message 3 is uploaded first, so the remote mode starts with exactly one slot holding
            // a file.
            Assert.Equal(Result.SUCCESS, model.UploadSetting());

            // AudioSettingMainViewModel enters the remote mode with the unit's setting
            model.DownloadRemoteSetting();
            // From here the model edits the copy downloaded from the unit instead of the local
            // setting.
            model.audiosetting = model.RemoteModeAudioSetting;
            // Existence statuses are indexed per slot from 0: 0 here for slot 3, which holds a
            // file, while the end of the test expects 2 for slots without one.
            Assert.Equal(0, model.RemoteAudioSourceInforListSetting.SourceExistenceStatus[2]);
            Assert.Equal("MSG003.wav", model.audiosetting.SDMessages[2].FileName);
            Assert.Null(model.audiosetting.SDMessages[3].TargetSource);

            // SDMessageGridViewModel.OnUploadItemCommand: message 4 alone, after an SD check
            WELVINIASession upload = new WELVINIASessionAudioUploading(User, Password, DevicePT340.Instance);
            // The SD check comes before the single wav, as in the grid's upload; Authenticate logs
            // in, runs both transactions and returns Result.Ok.
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.UPLOAD, null);
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.WRITE, new WELVINIASoundSourceSetting(new DMRSDMessage(model.LibraryFiles.Single(), 4)));
            Assert.Equal(Result.Ok, Authentication.Authenticate(upload));

            // SDMessageGridViewModel.OnDownloadItemCommand: message 4 into the library under a new name
            WELVINIASession download = new WELVINIASession(User, Password, DevicePT340.Instance);
            download.AddTransaction(CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.READ,
                new WELVINIASoundSourceDownloadSetting(model.audiosetting.SDMessages[3]) { ReceivingAudioFilePath = library + "//" + "four.wav" });
            Assert.Equal(Result.Ok, Authentication.Authenticate(download));
            Assert.Equal(File.ReadAllBytes(bell), File.ReadAllBytes(Path.Combine(library, "four.wav")));

            // SDMessageGridViewModel.OnDeleteItemCommand deletes message 4; message 3, cleared here, goes with ReflectSetting
            WELVINIASession delete = new WELVINIASession(User, Password, DevicePT340.Instance);
            // The delete is given message 4 through the download-setting wrapper, which names the
            // slot to remove.
            delete.AddTransaction(CommandPairs.WELVINIA_SOUND_DEL, CommandAction.UPLOAD, new WELVINIASoundSourceDownloadSetting(model.audiosetting.SDMessages[3]));
            Assert.Equal(Result.Ok, Authentication.Authenticate(delete));
            model.audiosetting.SDMessages[2] = new DMRSDMessage(3) { Name = "SDﾒｯｾｰｼﾞ003" };
            // ReflectSetting is private, so reflection calls it; it returns true once the cleared
            // message 3 is sent to the unit.
            Assert.True((bool)typeof(WELVINIAAudioSettingModel).GetMethod("ReflectSetting", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(model, null));

            model.DownloadRemoteSetting();
            // Skip(2).Take(2) selects slots 3 and 4: both read 2, the no-source value, after
            // ReflectSetting cleared 3 and the delete removed 4.
            Assert.Equal(new byte[] { 2, 2 }, model.RemoteAudioSourceInforListSetting.SourceExistenceStatus.Skip(2).Take(2));
        }
    }
}
