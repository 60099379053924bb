/*
 * Tests for the audio-setting domain: the folder tree that reads WAV properties from disk, the
 * binary pack and unpack of the SD message and playlist setting, its CSV export, and the SD status
 * parser. Audio files come from AudioLibraryTests.WriteWav in a per-instance temp folder.
 * NewAudioSetting builds a full setting of 255 messages and 50 playlists of 127 items, which the
 * packing test and the CSV test both use.
 */
using System;
using System.IO;
using System.Linq;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Framework.Domain.Setting;
using Xunit;
using InvalidDataException = WELVINIA.Framework.Domain.Exception.InvalidDataException;

namespace WELVINIA.Tests
{
    public class AudioSettingTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "welvinia-as-" + Guid.NewGuid().ToString("N"));

        public AudioSettingTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Job5_FolderTreeListsWavFilesWithPropertiesReadFromTheFiles()
        {
            AudioLibraryTests.WriteWav(Path.Combine(dir, "a.wav"), 44100, 2, 16, 1.0);
            // The upper-case extension is still listed, as the name check below shows.
            AudioLibraryTests.WriteWav(Path.Combine(dir, "b.WAV"), 22050, 1, 16, 0.5);
            // The name ends in .wav but the content has no RIFF header, so it is listed with zero
            // properties.
            File.WriteAllText(Path.Combine(dir, "broken.wav"), "no RIFF here");
            // A non-.wav file does not appear among the folder's children.
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "ignored");
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            AudioLibraryTests.WriteWav(Path.Combine(dir, "sub", "c.wav"), 44100, 1, 16, 0.25);

            var root = new WELVINIAFolder { Name = "root", Path = dir };
            var files = root.Children.OfType<WELVINIAAudioFile>().OrderBy(f => f.Name).ToList();
            var sub = root.Children.OfType<WELVINIAFolder>().Single();

            // Lists only the three .wav-named files of the top folder; the sub-folder appears as a
            // separate child.
            Assert.Equal(new[] { "a.wav", "b.WAV", "broken.wav" }, files.Select(f => f.Name));
            Assert.Equal(new[] { 1000.0, 500.0, 0.0 }, files.Select(f => Math.Round(f.Duration)));
            // Header plus data: 44100 frames * 4 = 176400 bytes, and 11025 frames * 2 = 22050
            // bytes.
            Assert.Equal(new[] { 44 + 176400L, 44 + 22050L, 0L }, files.Select(f => f.Size));
            Assert.Equal(new[] { 44100, 22050, 0 }, files.Select(f => f.SampleRate));
            Assert.Equal(new[] { 2, 1, 0 }, files.Select(f => f.Channel));
            // 44100 * 2 channels * 16 bits = 1411200 bit/s, which is reported as 1411.
            Assert.Equal(1411, files[0].BitRate);
            // The mono 22050 Hz file is expected as InvalidFormat and the header-less file as
            // Corrupt.
            Assert.Equal(new[] { ValidationWavAudioFile.StatusFile.Valid, ValidationWavAudioFile.StatusFile.InvalidFormat, ValidationWavAudioFile.StatusFile.Corrupt },
                files.Select(f => f.IsFileValid).ToArray());
            Assert.Equal(StatusAudioFile.ExistsInLibraryFolder, files[0].StatusAudioFile);

            Assert.Equal("sub", sub.Name);
            var c = (WELVINIAAudioFile)sub.Children.Single();
            Assert.Equal(250, c.Duration, 3);
            Assert.Equal(1, c.Channel);

            // the folder notices a new sub-folder
            var other = new WELVINIAFolder { Path = Directory.CreateDirectory(Path.Combine(dir, "other", "x")).Parent.FullName };
            // The flag stays false until the set of sub-folders on disk differs from the one seen
            // before.
            Assert.False(other.HasChildrenListChange);
            Directory.CreateDirectory(Path.Combine(other.Path, "y"));
            Assert.True(other.HasChildrenListChange);
        }

        private WELVINIAAudioSetting NewAudioSetting()
        {
            string wav = Path.Combine(dir, "bell.wav");
            // 1.55 s at 44100 Hz is 68355 frames of mono 16-bit audio.
            AudioLibraryTests.WriteWav(wav, 44100, 1, 16, 1.55);
            WELVINIAAudioFile file = new WELVINIAAudioFile().CreateFileAudio(wav);

            var setting = new WELVINIAAudioSetting();
            for (int i = 1; i <= 255; i++)
            {
                // Only messages 1 and 2 get the audio file; the rest get an ID and a name.
                setting.SDMessages.Add(i <= 2 ? new DMRSDMessage(file, i) : new DMRSDMessage(i) { Name = "SDﾒｯｾｰｼﾞ" + i.ToString("000") });
            }
            for (int p = 1; p <= 50; p++)
            {
                var playlist = new WELVINIAPlayList(p) { Name = "ﾌﾟﾚｲﾘｽﾄ" + p.ToString("00"), Frequency = 0 };
                for (int j = 1; j <= 127; j++)
                {
                    // Fills each playlist to 127 items, each pointing at a message built with ID
                    // 0.
                    playlist.Items.Add(new DMRSDMessageInPlayList { SDMessage = new DMRSDMessage(0), OrderInPlaylist = j });
                }
                setting.PlayLists.Add(playlist);
            }
            var first = setting.PlayLists[0];
            // Index 1 is the message with ID 2, so the first playlist plays message 2 before
            // message 1.
            first.Items[0] = new DMRSDMessageInPlayList { SDMessage = setting.SDMessages[1], SilentTime = 15, OrderInPlaylist = 1 };
            first.Items[1] = new DMRSDMessageInPlayList { SDMessage = setting.SDMessages[0], SilentTime = 5, OrderInPlaylist = 2 };
            first.Frequency = 3;
            first.Shuffle = true;
            return setting;
        }

        [Fact]
        public void Job1_AudioSettingPacksAndUnpacksWithChecksumAndDeviceTrailer()
        {
            var setting = NewAudioSetting();
            byte[] packed = setting.Pack();

            // 255 messages of 19 bytes + 50 playlists of 20 bytes + 8 = 5853 bytes. That is odd,
            // so one pad byte is added, then 2 checksum bytes and 2 device ID bytes: 5858 in all.
            int content = 255 * 19 + 50 * 20 + 2 * 4;
            Assert.Equal(content + content % 2 + 4, packed.Length);
            // The device ID fills the last two bytes of the packed data.
            Assert.Equal(DeviceFactory.CreateDevice().ID, BitConverter.ToInt16(packed, packed.Length - 2));

            var back = new WELVINIAAudioSetting(packed);
            Assert.Equal(255, back.SDMessages.Count);
            Assert.Equal(50, back.PlayLists.Count);
            Assert.Equal("SDﾒｯｾｰｼﾞ001", back.SDMessages[0].Name);
            Assert.Equal("MSG002", back.SDMessages[1].ID);
            // 1550 ms comes back as 1600, rounded up to the next 0.1 s step.
            Assert.Equal(1600, back.SDMessages[1].Duration);   // 1.55 s, in 0.1 s steps
            Assert.Equal(0, back.SDMessages[2].Duration);
            var list = back.PlayLists[0];
            Assert.Equal("ﾌﾟﾚｲﾘｽﾄ01", list.Name);
            Assert.True(list.Shuffle);
            Assert.Equal(3, list.Frequency);
            Assert.Equal(127, list.Items.Count);
            // Unpacking resolves playlist items to the same message objects held in SDMessages,
            // not to copies.
            Assert.Same(back.SDMessages[1], list.Items[0].SDMessage);
            Assert.Equal(15, list.Items[0].SilentTime);
            // The message reports the 15 s silent time of the playlist item that refers to it.
            Assert.Equal(15, back.SDMessages[1].SilentTime);
            // Repacking the unpacked setting gives the same bytes.
            Assert.Equal(setting.Pack(), back.Pack());
            back.AcceptChanges();
            // AcceptChanges clears the flag, and a rename deep in the message list sets it again.
            Assert.False(back.IsChanged);
            back.SDMessages[2].Name = "Renamed";
            Assert.True(back.IsChanged);

            byte[] badSum = (byte[])packed.Clone();
            // Changing one content byte makes the data refused with InvalidDataException, both in
            // the constructor and in UnPack.
            badSum[100] ^= 0x5a;
            Assert.Throws<InvalidDataException>(() => new WELVINIAAudioSetting(badSum));
            Assert.Throws<InvalidDataException>(() => back.UnPack(badSum, badSum.Length));

            // A zero-filled buffer of another length is refused with InvalidChecksumException
            // instead.
            Assert.Throws<InvalidChecksumException>(() => new WELVINIAAudioSetting(new byte[5000]));
        }

        [Fact]
        public void Job2_AudioSettingCsv()
        {
            // StringSplitOptions.None keeps empty lines, so the indices below count every line.
            string[] lines = NewAudioSetting().PackCSV(DeviceFactory.CreateDevice().ID)
                .Split(new[] { Environment.NewLine }, StringSplitOptions.None);

            Assert.Equal("[SDメッセージ]", lines[0]);
            Assert.Equal("No.,名称,再生時間,サイズ,再生回数,再生間隔,ファイル名", lines[1]);
            Assert.StartsWith("MSG001,SDﾒｯｾｰｼﾞ001,", lines[2]);
            Assert.EndsWith(",bell.wav", lines[2]);
            // A message without a file leaves its last five fields empty.
            Assert.Equal("MSG003,SDﾒｯｾｰｼﾞ003,,,,,", lines[4]);
            Assert.Equal("[プレイリスト]", lines[257]);
            Assert.StartsWith("LIST01,ﾌﾟﾚｲﾘｽﾄ01,", lines[259]);
            // The first playlist, the only one with Shuffle set, ends its row with ON.
            Assert.EndsWith(",ON", lines[259]);
            int composition = Array.IndexOf(lines, "<LIST01>");
            Assert.Equal("[プレイリストの構成]", lines[309]);
            Assert.Equal(310, composition);
            // Two lines after the tag, the first item is order 1 with message 2.
            Assert.StartsWith("1,MSG002,SDﾒｯｾｰｼﾞ002,", lines[composition + 2]);
            // 310 lines before the first tag, 129 lines per playlist (tag, header and 127 items),
            // and one last element after them.
            Assert.Equal(50 * 129 + 310 + 1, lines.Length);
        }

        [Fact]
        public void Job1_SdStatusTakes255Or2BytesOfKnownStates()
        {
            byte[] status = new byte[255];
            status[0] = 1;
            status[1] = 2;
            // 255 bytes with values 0, 1 and 2 are accepted.
            var sdStatus = new WELVINIAAudioSourceInfoListSetting(status);
            Assert.Equal(2, sdStatus.SourceExistenceStatus[1]);
            Assert.Equal(2, new WELVINIAAudioSourceInfoListSetting(new byte[] { 0, 2 }).SourceExistenceStatus.Length);
            status[3] = 3;
            // A status value of 3 is refused, as is any length other than 255 or 2.
            Assert.Throws<InvalidDataException>(() => new WELVINIAAudioSourceInfoListSetting(status));
            Assert.Throws<InvalidDataException>(() => new WELVINIAAudioSourceInfoListSetting(new byte[3]));
        }
    }
}
