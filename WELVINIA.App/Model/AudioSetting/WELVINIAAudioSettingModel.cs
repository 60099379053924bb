/*
 * Holds one audio setting (a table of SD messages and playlists) and the WAV files of a library
 * folder, and moves that setting between local files and the connected device. The constructor
 * picks the shape of the default table from targetDevice. Load then fills the table from a packed
 * binary file or from per-message WAV files next to the given path. DownloadSetting, UploadSetting
 * and ReflectSetting queue transactions on a session and run them through
 * Authentication.Authenticate. Save stages the setting and WAV copies in a temp folder before
 * replacing the working folder, and keeps a serialized backup that CancelSave restores.
 * DownloadRemoteSetting fills the two Remote properties, and ReflectSetting needs them before it
 * will send anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Framework.Network.Transaction;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.AudioLibrary;
using System.Collections.ObjectModel;

using WELVINIA.Infrastructure.Utilities.Network;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Framework.Domain;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.App.Utilities;
using WELVINIA.Framework.AudioLibrary.Trimming;
using WELVINIA.Framework.Network.Domain.Constant;

namespace WELVINIA.App.Model.AudioSetting
{
    /// <summary>
    /// The audiosetting field is replaced wholesale by Load, DownloadSetting and CancelSave.
    /// Callers should read the field again after these calls instead of keeping an older reference.
    /// </summary>
    public class WELVINIAAudioSettingModel
    {
        #region Private Members
        /// <summary>
        /// Read once when the model is built, and used by every method to choose between device
        /// families. The constructor compares it by reference to the PT340 and DP320 singleton
        /// instances. The other methods test its type with "is DevicePT330", so the two groups of
        /// checks do not split the devices the same way.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();
        #endregion

        #region Public Members
        /// <summary>
        /// Stores the audio files in the library
        /// </summary>
        public ObservableCollection<WELVINIAAudioFile> LibraryFiles;
        /// <summary>
        /// Stores the directory which contains the library audio files
        /// </summary>
        public WELVINIAFolder LibraryFolder;
        /// <summary>
        /// Stores the setting of the 2 types of audio
        /// </summary>
        public WELVINIAAudioSetting audiosetting;
        #endregion

        /// <summary>
        /// Only audio files that are direct children of libraryFolder are collected; nested folders
        /// are not descended. libraryFolder must not be null, because its Children are read right
        /// away. Any exception is rethrown unchanged.
        /// </summary>
        public WELVINIAAudioSettingModel(WELVINIAFolder libraryFolder)
        {
            try
            {
                this.LibraryFiles = new ObservableCollection<WELVINIAAudioFile>();
                this.audiosetting = new WELVINIA.Framework.Domain.Setting.WELVINIAAudioSetting();
                // Both collections are created empty here because CreateData and
                // CreateSimpleDataDT330 add straight into them.
                this.audiosetting.SDMessages = new ObservableCollection<DMRSDMessage>();
                this.audiosetting.PlayLists = new ObservableCollection<WELVINIAPlayList>();
                this.LibraryFolder = libraryFolder;

                // This takes the folder's own list of children, so only the top level is scanned.
                IList<WELVINIAFolderItem> childrenInLibrary = libraryFolder.Children;
                foreach (WELVINIAFolderItem item in childrenInLibrary)
                {
                    // Folders and any other non-audio items fail this type test and are skipped.
                    if (item is WELVINIAAudioFile)
                    {
                        this.LibraryFiles.Add((WELVINIAAudioFile)item);
                    }
                }

                //Create audio message and playlist
                if (targetDevice == DevicePT340.Instance || targetDevice == DeviceDP320.Instance)
                {
                    // The PT340 and DP320 singletons get the full table of messages and playlists.
                    CreateData();
                }
                else
                {
                    // Every other device gets only the two simple messages.
                    CreateSimpleDataDT330();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Builds the default full table. It creates 255 messages with IDInNo 1 to 255, each named
        /// with the fixed prefix and its number padded to three digits (i = 7 gives "007"). It then
        /// creates 50 playlists with IDInNo 1 to 50, each named with a two-digit number (i = 5
        /// gives "05") and with Frequency and Interval set to 0.
        /// </summary>
        private void CreateData()
        {
            // The upper bound 256 is exclusive, so the loop gives exactly 255 messages.
            for (int i = 1; i < 256; i++)
            {
                this.audiosetting.SDMessages.Add(new DMRSDMessage() { IDInNo = i, Name = "SDﾒｯｾｰｼﾞ" + i.ToString("000") });
            }
            for (int i = 1; i < 51; i++)
            {
                WELVINIAPlayList playList = new WELVINIAPlayList() { IDInNo = i, Name = "ﾌﾟﾚｲﾘｽﾄ" + i.ToString("00"), Frequency = 0, Interval = 0 };
                // Each playlist gets 127 slots ordered 1 to 127. The same count of 127 is used
                // later when Load, DownloadSetting and DownloadRemoteSetting patch empty slots.
                for (int j = 1; j < 128; j++)
                {
                    // Each slot points to a placeholder DMRSDMessage(0) rather than null. Code
                    // that walks playlist items can then read SDMessage without a null check.
                    playList.Items.Add(new DMRSDMessageInPlayList() { SDMessage = new DMRSDMessage(0), OrderInPlaylist = j });
                }
                this.audiosetting.PlayLists.Add(playList);
            }
        }

        /// <summary>
        /// Creates the few messages which the DT330 unit holds.
        /// </summary>
        private void CreateSimpleDataDT330()
        {
            // i runs over 1 and 2 only, which gives two messages named with "001" and "002". These
            // are WELVINIASimpleSDMessage objects, and UploadSetting's PT330 branch relies on that
            // type.
            for (int i = 1; i < 3; i++)
            {
                this.audiosetting.SDMessages.Add(new WELVINIASimpleSDMessage() { IDInNo = i, Name = "SDﾒｯｾｰｼﾞ" + i.ToString("000") });
            }
        }

        /// <summary>
        /// This function load AudioSetting which load the values of the devices(PT340&DP320)-> Binary file. 
        /// This function load AudioSetting which load the values of the device(DT330)-> Wav file
        ///filename are the files which have declared in audiosetting file
        ///Clear the item which contain the file which have not declared in audiosetting file
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns>true: success/ false: not success</returns>
        public bool Load(string fullPath = null)
        {
            // result starts false, but the only early false return is a failed validation of a
            // loaded binary file. Every path that reaches the end returns true, and file errors
            // surface as exceptions.
            bool result = false;
            // This branch never opens fullPath itself. It uses only the folder of fullPath, where
            // it looks for one "<ID>.wav" file for each message already in the table.
            if (targetDevice is DevicePT330)
            {
                // The loop walks the existing table, so the number of messages is kept. Slots
                // without a file are replaced by a fresh simple message with IDInNo i + 1, so
                // index 0 becomes message 1.
                for (int i = 0; i < audiosetting.SDMessages.Count; i++)
                {
                    // The path is built by joining the folder of fullPath, a backslash, the
                    // message ID and ".wav".
                    if (File.Exists(Path.GetDirectoryName(fullPath) + "\\" + audiosetting.SDMessages[i].ID + ".wav"))
                    {
                        WELVINIAAudioFile AudioFile = GenerateFile(Path.GetDirectoryName(fullPath) + "\\" + audiosetting.SDMessages[i].ID + ".wav");
                        // When GenerateFile cannot read the file as audio, it returns an object
                        // with only Path filled in. A positive Duration is therefore the test that
                        // the file was read as a WAV.
                        if (AudioFile.Duration > 0)//The file is wav file
                        {
                            audiosetting.SDMessages[i].IsFileValid = ValidationWavAudioFile.StatusFile.valid;
                            audiosetting.SDMessages[i].FileName = audiosetting.SDMessages[i].ID + ".wav";
                            audiosetting.SDMessages[i].Duration = AudioFile.Duration;
                            audiosetting.SDMessages[i].Size = AudioFile.Size;
                            // Setting TargetSource is what marks the message as having data for
                            // GetSDMessageHaveData, UploadSetting and Save.
                            audiosetting.SDMessages[i].TargetSource = AudioFile;
                            audiosetting.SDMessages[i].StatusAudioFile = StatusAudioFile.NeedToBeUpdated;
                        }
                        else
                        {//The file is other format file
                            // Size is kept for display, but FileName and TargetSource are cleared.
                            // Upload and Save then skip this message.
                            audiosetting.SDMessages[i].IsFileValid = ValidationWavAudioFile.StatusFile.InvalidFormat;
                            audiosetting.SDMessages[i].FileName = "";
                            audiosetting.SDMessages[i].Size = AudioFile.Size;
                            audiosetting.SDMessages[i].TargetSource = null;
                        }
                    }
                    else
                    {
                        //Insert fake message
                        audiosetting.SDMessages[i] = new WELVINIASimpleSDMessage() { IDInNo = i + 1, Name = "SDﾒｯｾｰｼﾞ" + (i + 1).ToString("000"), Frequency = 0 };
                    }
                }
            }
            else
            {
                // ReadAllBytes throws when fullPath is null or the file is missing, and that
                // exception leaves Load without changing audiosetting.
                byte[] buf = File.ReadAllBytes(fullPath);
                // This parses the buffer into a new setting object, which is then validated before
                // it replaces the current one.
                WELVINIAAudioSetting loadedSetting = new WELVINIA.Framework.Domain.Setting.WELVINIAAudioSetting(buf);
                // On a failed validation the current audiosetting is left untouched and false is
                // returned.
                if (loadedSetting.Validate("").Code != ErrorCode.none)
                {
                    return false;
                }
                audiosetting = loadedSetting;
                if (audiosetting.Validate("").Code == ErrorCode.none)
                {
                    for (int i = 0; i < audiosetting.SDMessages.Count; i++)
                    {
                        // This uses the same lookup of "<ID>.wav" in the folder of the setting
                        // file as the PT330 branch.
                        if (File.Exists(Path.GetDirectoryName(fullPath) + "\\" + audiosetting.SDMessages[i].ID + ".wav"))
                        {
                            WELVINIAAudioFile AudioFile = GenerateFile(Path.GetDirectoryName(fullPath) + "\\" + audiosetting.SDMessages[i].ID + ".wav");
                            if (AudioFile.Duration > 0)//The file is wav file
                            {
                                audiosetting.SDMessages[i].IsFileValid = ValidationWavAudioFile.StatusFile.valid;
                                audiosetting.SDMessages[i].FileName = audiosetting.SDMessages[i].ID + ".wav";
                                audiosetting.SDMessages[i].Duration = AudioFile.Duration;
                                audiosetting.SDMessages[i].Size = AudioFile.Size;
                                audiosetting.SDMessages[i].TargetSource = AudioFile;
                                audiosetting.SDMessages[i].StatusAudioFile = StatusAudioFile.NeedToBeUpdated;
                            }
                            else
                            {//The file is other format file
                                audiosetting.SDMessages[i].IsFileValid = ValidationWavAudioFile.StatusFile.InvalidFormat;
                                audiosetting.SDMessages[i].FileName = "";
                                audiosetting.SDMessages[i].Size = AudioFile.Size;
                                audiosetting.SDMessages[i].TargetSource = null;
                            }
                        }
                        else
                        {
                            // When no file is found, this branch keeps the loaded message object
                            // with its name and other fields. It only zeroes Frequency and clears
                            // FileName and TargetSource.
                            audiosetting.SDMessages[i].Frequency = 0;
                            audiosetting.SDMessages[i].FileName = "";
                            audiosetting.SDMessages[i].TargetSource = null;
                        }
                    }
                    // The counters are 1-based and the lists are read at i - 1 and j - 1, so j = 1
                    // touches Items[0]. Every loaded playlist must hold at least 127 items, or the
                    // indexer throws.
                    for (int i = 1; i <= audiosetting.PlayLists.Count; i++)
                    {
                        for (int j = 1; j < 128; j++)
                        {
                            // A null SDMessage in a loaded slot is replaced with the same
                            // placeholder that CreateData uses, with OrderInPlaylist kept as j.
                            if (audiosetting.PlayLists[i - 1].Items[j - 1].SDMessage == null)
                            {
                                audiosetting.PlayLists[i - 1].Items[j - 1] = new DMRSDMessageInPlayList() { SDMessage = new DMRSDMessage(0), OrderInPlaylist = j };
                            }
                        }
                    }
                }
            }
            // Both device branches reach this point, so any load that was not rejected by
            // validation reports success.
            result = true;
            return result;
        }
        /// <summary>
        /// Get lits of sdmessages in audio setting which have the audio file
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<DMRSDMessage> GetSDMessageHaveData()
        {
            // This returns a new collection that holds the same message objects, not copies.
            // Changes made to its items show up in audiosetting.
            ObservableCollection<DMRSDMessage> result = new ObservableCollection<DMRSDMessage>();

            foreach (DMRSDMessage item in audiosetting.SDMessages)
            {
                // Messages count as having data only through TargetSource. A message with a
                // FileName but a null TargetSource is left out.
                if (item.TargetSource != null)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes the sources on the unit which have no file any more and sends the audio setting to the unit.
        /// </summary>
        /// <returns>True if the process is a success, false otherwise.</returns>
        internal bool ReflectSetting()
        {
            // Returns false without contacting the device until DownloadRemoteSetting has set
            // RemoteModeAudioSetting. It queues a delete for each slot the unit reports as present
            // but that has no local TargetSource. After the deletes it queues one SET of the whole
            // audiosetting.
            try
            {
                if (RemoteModeAudioSetting != null)
                {
                    WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                    if (RemoteAudioSourceInforListSetting != null)
                    {
                        // Index i is used for both the status array and audiosetting.SDMessages,
                        // so the status array must not be longer than the message table. For
                        // example, if slot 0 is present on the unit and has no TargetSource, one
                        // delete is queued for message 1.
                        for (int i = 0; i < RemoteAudioSourceInforListSetting.SourceExistenceStatus.Length; i++)
                        {
                            if (RemoteAudioSourceInforListSetting.SourceExistenceStatus[i] != (byte)WELVINIA.Framework.Domain.AudioSetting.StatusAudioFile.Inexistence && audiosetting.SDMessages[i].TargetSource == null)
                            {
                                WELVINIASoundSourceDownloadSetting deleteSetting = new WELVINIASoundSourceDownloadSetting(audiosetting.SDMessages[i]);
                                session.AddTransaction(CommandPairs.WELVINIA_SOUND_DEL, CommandAction.EXECUTE, deleteSetting);
                                // The cached status is set to Inexistence while the delete is
                                // queued, before the session runs. It stays changed even if the
                                // session later fails.
                                RemoteAudioSourceInforListSetting.SourceExistenceStatus[i] = (byte)WELVINIA.Framework.Domain.AudioSetting.StatusAudioFile.Inexistence;
                            }
                        }
                    }
                    // The full setting is queued after any deletes, in the order the transactions
                    // were added.
                    session.AddTransaction(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE, CommandAction.SET, audiosetting);
                    // Only Result.SUCCESS gives true. Every other result, including a wrong
                    // password, gives false.
                    if (Authentication.Authenticate(session) == Result.SUCCESS)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Downloads the setting from the target device with the given path.
        /// </summary>
        /// <param name="path">The path of the desired audio setting file.</param>
        public Result DownloadSetting(string path = "")
        {
            // Two device paths share this method. PT330 fetches each message's WAV file into the
            // folder of path. The others fetch the setting and files together, write the setting
            // file to path, and then attach the downloaded WAVs.
            try
            {
                // For PT330 the local table is not rebuilt from the unit. One GET is queued for
                // each message already in audiosetting.
                if (targetDevice is DevicePT330)
                {
                    GetWavStatusFromUnit();
                    //Download Audio Files
                    WELVINIASession sessionPT330 = new WELVINIASession(this.targetDevice.UserName, this.targetDevice.Password, this.targetDevice);
                    sessionPT330.IsThrowNetworkException = true;
                    foreach (DMRSDMessage item in audiosetting.SDMessages)
                    {
                        // The received file is named "SD" plus IDInNo with no padding, so IDInNo 3
                        // gives "SD3.wav".
                        WELVINIASoundSourceDownloadSetting downloadSetting = new WELVINIASoundSourceDownloadSetting(item) { ReceivingAudioFilePath = Path.GetDirectoryName(path) + "\\" + string.Format("SD{0:d}", item.IDInNo) + ".wav" };
                        sessionPT330.AddTransaction(CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.GET, downloadSetting);
                    }
                    // With an empty message table no session is run, and SUCCESS is returned at
                    // once.
                    if (sessionPT330.Transactions.Count > 0)
                    {
                        Result result = Authentication.Authenticate(sessionPT330);
                        if (result == Result.SUCCESS)
                        {
                            foreach (WELVINIATransaction trans in sessionPT330.Transactions)
                            {
                                // Only transactions with ExecutionResult 0 update the table. Slots
                                // whose download failed keep their previous message.
                                if (trans.ExecutionResult == 0)
                                {
                                    WELVINIASoundSourceSetting wavFile = (WELVINIASoundSourceSetting)trans.OutputSetting;
                                    string fileName = string.Format("SD{0:d}", Convert.ToInt32(wavFile.SourceID)) + ".wav";
                                    // SourceID is 1-based, so SourceID 2 gives the file "SD2.wav"
                                    // and index 1. The ID must fall within the message table.
                                    int index = Convert.ToInt32(wavFile.SourceID) - 1;
                                    try
                                    {
                                        WELVINIAAudioFile AudioFile = GenerateFile(Path.GetDirectoryName(path) + "\\" + fileName);
                                        WAVFile wav = new WAVFile(Path.GetDirectoryName(path) + "\\" + fileName);
                                        WELVINIAAudioFile source = new WELVINIAAudioFile() { Path = Path.GetDirectoryName(path) + "\\" + fileName, Name = fileName };
                                        // The message is replaced by a new simple message built
                                        // from the downloaded file. Its validity comes from the
                                        // format check on the opened WAVFile.
                                        audiosetting.SDMessages[index] = new WELVINIASimpleSDMessage(source, index + 1) { IsFileValid = ValidationWavAudioFile.CheckValidFormat(wav) };
                                        audiosetting.SDMessages[index].TargetSource = AudioFile;
                                        wav.Dispose();
                                    }
                                    catch (Exception)
                                    {
                                        // If opening or checking the file throws, the slot is
                                        // still replaced. It is marked InvalidData and
                                        // UpdatedToTheActual, and TargetSource is not set here.
                                        WELVINIAAudioFile source = new WELVINIAAudioFile() { Path = Path.GetDirectoryName(path) + "\\" + fileName, Name = fileName };
                                        audiosetting.SDMessages[index] = new WELVINIASimpleSDMessage(source, index + 1) { IsFileValid = ValidationWavAudioFile.StatusFile.InvalidData, StatusAudioFile = StatusAudioFile.UpdatedToTheActual, FileName = fileName };
                                    }
                                }
                            }
                        }
                        else if (result == Result.WRONGPASSWORD)
                        {
                            // Only a wrong password is passed back to the caller. Any other
                            // non-success result falls through to Result.SUCCESS below.
                            return result;
                        }
                    }
                    return Result.SUCCESS;
                }

                    //Download Audio Setting & Files
                    WELVINIASessionAudioSettingDownloadAllcs session = new WELVINIASessionAudioSettingDownloadAllcs(this.targetDevice.UserName, this.targetDevice.Password, this.targetDevice, path);
                    // The setting GET is queued before the WAV-status EXECUTE. The session object
                    // then exposes AudioSetting and AudioFileDownloadTransactions once it has run.
                    session.AddTransaction(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE, CommandAction.GET);
                    session.AddTransaction(CommandPairs.WELVINIA_SD_WAVSTATUS, CommandAction.EXECUTE);
                    session.IsThrowNetworkException = true;

                    Result ret = Authentication.Authenticate(session);

                    if (ret == Result.SUCCESS)
                    {
                        // audiosetting is replaced before validation. If validation then fails,
                        // the ArgumentException below leaves the downloaded setting in place.
                        audiosetting = session.AudioSetting;
                        if (audiosetting.Validate("").Code == ErrorCode.none)
                        {
                            // The setting file is written to path itself, while the WAV files sit
                            // in the folder of path.
                            SaveAudioSetting(path);
                            if (session.AudioFileDownloadTransactions != null && session.AudioFileDownloadTransactions.Count > 0)
                            {
                                foreach (WELVINIATransaction trans in session.AudioFileDownloadTransactions)
                                {
                                    if (trans.ExecutionResult == 0)
                                    {
                                        WELVINIASoundSourceSetting wavFile = (WELVINIASoundSourceSetting)trans.OutputSetting;
                                        // Here files are named "MSG" plus a three-digit SourceID,
                                        // so SourceID 12 gives "MSG012.wav" and index 11.
                                        string fileName = "MSG" + string.Format("{0:d3}", Convert.ToInt32(wavFile.SourceID)) + ".wav";
                                        int index = Convert.ToInt32(wavFile.SourceID) - 1;
                                        try
                                        {
                                            WELVINIAAudioFile AudioFile = GenerateFile(Path.GetDirectoryName(path) + "\\" + fileName);
                                            WAVFile wav = new WAVFile(Path.GetDirectoryName(path) + "\\" + fileName);

                                            (audiosetting.SDMessages[index]).Path = AudioFile.Path;
                                            (audiosetting.SDMessages[index]).IsFileValid = ValidationWavAudioFile.CheckValidFormat(wav);
                                            // Setting TargetSource is what makes this message
                                            // count as having data in later uploads and saves.
                                            audiosetting.SDMessages[index].TargetSource = AudioFile;
                                            wav.Dispose();
                                        }
                                        catch (Exception)
                                        {
                                            // On a read failure only Path and InvalidData are set,
                                            // and TargetSource keeps whatever the downloaded
                                            // setting held.
                                            audiosetting.SDMessages[index].Path = Path.GetDirectoryName(path) + "\\" + fileName;
                                            audiosetting.SDMessages[index].IsFileValid = ValidationWavAudioFile.StatusFile.InvalidData;
                                        }
                                    }
                                }
                                // The same repair of empty playlist slots runs in both branches,
                                // whether or not any WAV file came down.
                                for (int i = 1; i <= audiosetting.PlayLists.Count; i++)
                                {
                                    for (int j = 1; j < 128; j++)
                                    {
                                        if (audiosetting.PlayLists[i - 1].Items[j - 1].SDMessage == null)
                                        {
                                            audiosetting.PlayLists[i - 1].Items[j - 1] = new DMRSDMessageInPlayList() { SDMessage = new DMRSDMessage(0), OrderInPlaylist = j };
                                        }
                                    }
                                }
                            }
                            else
                            {
                                for (int i = 1; i <= audiosetting.PlayLists.Count; i++)
                                {
                                    for (int j = 1; j < 128; j++)
                                    {
                                        if (audiosetting.PlayLists[i - 1].Items[j - 1].SDMessage == null)
                                        {
                                            audiosetting.PlayLists[i - 1].Items[j - 1] = new DMRSDMessageInPlayList() { SDMessage = new DMRSDMessage(0), OrderInPlaylist = j };
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A downloaded setting that fails validation is reported as an
                            // ArgumentException, not as a Result.
                            throw new ArgumentException();
                        }
                    }
                    else if (ret == Result.WRONGPASSWORD)
                    {
                        // A wrong password is returned to the caller. Other failed results fall
                        // through to SUCCESS.
                        return ret;
                    }
                return Result.SUCCESS;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uploads the setting to the target device with the given path.
        /// </summary>
        /// <param name="path">The path of the desired setting file.</param>
        public Result UploadSetting(string Path = "")
        {
            // Inside this method the parameter named Path hides the System.IO.Path class. Any
            // Path.GetDirectoryName call added here must be fully qualified.
            Result result;
            try
            {
                // PT330 sends only the WAV sources, with no setting file and no validation. Each
                // message that has a TargetSource gets an SDCHECK followed by a SOURCE SET.
                if (targetDevice is DevicePT330)
                {
                    WELVINIASession session = new WELVINIASessionAudioUploading(targetDevice.UserName, targetDevice.Password, targetDevice);
                    // The foreach casts every element to WELVINIASimpleSDMessage. A message of any
                    // other type in the table would throw InvalidCastException.
                    foreach (WELVINIASimpleSDMessage item in audiosetting.SDMessages)
                    {
                        if (item.TargetSource != null)
                        {
                            session.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.EXECUTE);
                            WELVINIASoundSourceSetting setting = new WELVINIASoundSourceSetting(item);
                            session.AddTransaction(CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.SET, setting);
                        }                        
                    }
                    // Authenticate runs even when no message has a source, which leaves the
                    // session with no transactions.
                    result = Authentication.Authenticate(session);
                    return result;
                }
                else
                {
                    // An invalid setting is not sent. COMPLETE is returned without contacting the
                    // device.
                    if (audiosetting.Validate("").Code == ErrorCode.none)
                    {
                        WELVINIASession session = new WELVINIASessionAudioUploading(targetDevice.UserName, targetDevice.Password, targetDevice);

                        // The order is one SDCHECK, then the setting SET, then an SDCHECK and
                        // SOURCE SET pair for each message with a file. For example, two messages
                        // with files give 6 transactions.
                        session.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.EXECUTE);
                        session.AddTransaction(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE, CommandAction.SET, audiosetting);
                        foreach (DMRSDMessage item in audiosetting.SDMessages)
                        {
                            if (item.TargetSource != null)
                            {
                                session.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.EXECUTE);
                                WELVINIASoundSourceSetting setting = new WELVINIASoundSourceSetting(item);
                                session.AddTransaction(CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.SET, setting);
                            }
                        }
                        result = Authentication.Authenticate(session);
                        return result;
                    }
                    else
                    {
                        return Result.COMPLETE;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Performs all the action regarding to save setting file and download or upload the files.
        /// 0.Save audio setting into a temp area
        /// 1.Copy all files into the temp area from the library that need to upload
        /// 2.Regenerate files in a temporary folder
        /// 3.Delete all existing files in the working folder
        /// 4.Move content of temp temp folder into the working folder
        /// 5.Remove temp folder
        /// 6.If anything went wrong
        /// </summary>
        /// <param name="fullPath">The full path of the file to save.</param>
        public bool Save(string fullPath, string fullPathTemp)
        {
            // fullPath is the setting file inside the working folder, and fullPathTemp is the
            // staging folder. Files are built in the staging folder first. Only then is the
            // working folder deleted and replaced by the staging folder.
            string audiosettingFileName = "";
            string pathFolderSaving = "";
            string pathFolderTemp = "";
            // The catch block reads this flag to decide whether the temp folder can still be
            // removed.
            bool workingFolderDeleted = false;
            try
            {
                audiosettingFileName = Path.GetFileName(fullPath);
                pathFolderSaving = Path.GetDirectoryName(fullPath);
                pathFolderTemp = fullPathTemp;

                if (!Directory.Exists(pathFolderTemp))
                {
                    // The staging folder is created hidden. The attributes are reset just before
                    // it is moved into place.
                    DirectoryInfo di = Directory.CreateDirectory(pathFolderTemp);
                    di.Attributes = FileAttributes.Hidden|FileAttributes.Directory;
                }
                // The backup is taken before any message is changed, so CancelSave can undo the
                // path rewrites below. It is cleared only after a full success, so it is still
                // there after a false return or an exception.
                audioSettingByteBackup = SerializationService.SerializeToByteArray(audiosetting);

                #region save file wav into temp folder
                //Save each wav file into folder temp
                if (targetDevice is DevicePT330)
                {
                    // For each message whose source file exists, the file is copied into the temp
                    // folder as "<ID>.wav". A failed copy returns false at once and leaves the
                    // temp folder in place.
                    for (int i = 0; i < audiosetting.SDMessages.Count; i++)
                    {
                        string oldFile = pathFolderSaving + "\\" + audiosetting.SDMessages[i].ID + ".wav";
                        if (audiosetting.SDMessages[i].TargetSource != null && File.Exists(audiosetting.SDMessages[i].TargetSource.Path))
                        {
                            if (!FileHandler.CopyFile(audiosetting.SDMessages[i].TargetSource.Path, pathFolderTemp, audiosetting.SDMessages[i].ID + ".wav"))
                            {
                                return false;
                            }
                            WELVINIAAudioFile AudioFile = GenerateFile(pathFolderTemp + "\\" + audiosetting.SDMessages[i].ID + ".wav");
                            // TargetSource is pointed at the final working-folder path, not the
                            // temp copy, because the temp folder will become the working folder.
                            // Duration and size are read from the temp copy.
                            audiosetting.SDMessages[i].TargetSource = new WELVINIAAudioFile() { Path = pathFolderSaving + "\\" + audiosetting.SDMessages[i].ID + ".wav" };
                            audiosetting.SDMessages[i].TargetSource.Duration = AudioFile.Duration;
                            audiosetting.SDMessages[i].TargetSource.Size = AudioFile.Size;
                            audiosetting.SDMessages[i].FileName = audiosetting.SDMessages[i].ID + ".wav";
                            audiosetting.SDMessages[i].StatusAudioFile = StatusAudioFile.NeedToBeUpdated;
                        }
                        else if (File.Exists(oldFile))
                        {
                            // For a message with no usable source, any earlier "<ID>.wav" in the
                            // working folder is removed.
                            File.Delete(oldFile);//Delete old file
                        }
                    }
                    // string.Concat(p) gives p.ToString(), so this filter relies on that text
                    // containing "WELVINIAAudioFile". Matching library files still marked
                    // NeedToBeAdded are set to UpdatedToTheActual. This happens only for PT330.
                    LibraryFolder.Children.Where(p => string.Concat(p).Contains("WELVINIAAudioFile")).Where(p=>((WELVINIAAudioFile)p).StatusAudioFile==StatusAudioFile.NeedToBeAdded).ToList().ForEach(p=>((WELVINIAAudioFile)p).StatusAudioFile= StatusAudioFile.UpdatedToTheActual);
                }
                #endregion
                #region save audio setting file in the folder temp
                else
                {
                    // The packed setting is written into the temp folder under its final file
                    // name. SaveAudioSetting writes nothing when validation fails, and Save goes
                    // on either way.
                    SaveAudioSetting(pathFolderTemp + "\\" + audiosettingFileName);
                    for (int i = 0; i < audiosetting.SDMessages.Count; i++)
                    {
                        // Unlike the PT330 branch, this branch removes no old files. The working
                        // folder is replaced as a whole below.
                        if (audiosetting.SDMessages[i].TargetSource != null && File.Exists(audiosetting.SDMessages[i].TargetSource.Path))
                        {
                            if (!FileHandler.CopyFile(audiosetting.SDMessages[i].TargetSource.Path, pathFolderTemp, audiosetting.SDMessages[i].ID + ".wav"))
                            {
                                return false;
                            }
                            
                            WELVINIAAudioFile AudioFile = GenerateFile(pathFolderTemp + "\\" + audiosetting.SDMessages[i].ID + ".wav");
                            audiosetting.SDMessages[i].TargetSource = new WELVINIAAudioFile() { Path = pathFolderSaving + "\\" + audiosetting.SDMessages[i].ID + ".wav" };
                            audiosetting.SDMessages[i].TargetSource.Duration = AudioFile.Duration;
                            audiosetting.SDMessages[i].TargetSource.Size = AudioFile.Size;
                            audiosetting.SDMessages[i].FileName = audiosetting.SDMessages[i].ID + ".wav";
                            audiosetting.SDMessages[i].StatusAudioFile = StatusAudioFile.NeedToBeUpdated;
                        }
                    }
                }
                #endregion


                #region save process
                //Delete folder working
                DirectoryInfo di2 = new DirectoryInfo(pathFolderSaving);
                // The working folder is deleted recursively only when FileHandler reports it not
                // in use. Otherwise the IOException sends control to the catch block, which
                // removes the temp folder.
                if (Directory.Exists(pathFolderSaving))
                {
                    if (!FileHandler.IsDirectoryInUse(pathFolderSaving))
                    {
                        di2.Delete(true);
                        // From this point the temp folder holds the only copy of the data, and the
                        // catch block will no longer delete it.
                        workingFolderDeleted = true;
                    }
                    else
                    {
                        throw new IOException();
                    }
                }
                DirectoryInfo dn = new DirectoryInfo(pathFolderTemp);
                
                #region Copy folder temp to folder saving
                // On the same drive root the temp folder is renamed into place. On different roots
                // it is copied and then deleted, because DirectoryInfo.MoveTo cannot move across
                // volumes.
                if (di2.Root.FullName == dn.Root.FullName)
                {
                    // The hidden attribute is cleared so the new working folder is not left
                    // hidden.
                    dn.Attributes = FileAttributes.Directory | FileAttributes.Normal;
                    dn.MoveTo(pathFolderSaving);
                }
                else
                { 
                    FileHandler.CopyDirectory2Directory(pathFolderTemp, pathFolderSaving);
                    dn.Delete(true);
                }
#endregion
                #endregion
                // The backup is dropped only here, so CancelSave does nothing after a successful
                // save.
                audioSettingByteBackup = null;
                return true;
            }
            catch
            {
                // The temp folder is deleted only while the working folder still exists. Once the
                // working folder is gone, the temp copy is kept as the only remaining data. The
                // exception is always rethrown.
                if (!workingFolderDeleted)
                {
                    DirectoryInfo tempdirectoryOnError = new DirectoryInfo(pathFolderTemp);
                    tempdirectoryOnError.Delete(true);
                }
                throw;
            }
        }

        //Backups for Save part
        private byte[] audioSettingByteBackup;
        /// <summary>
        /// This restores only audiosetting from the bytes taken at the start of Save. Files on disk
        /// and library file statuses are not rolled back. When there is no backup, it does nothing.
        /// </summary>
        public void CancelSave()
        {
            if (this.audioSettingByteBackup!= null)
            {
                audiosetting = SerializationService.BinaryDeserializeObject<WELVINIA.Framework.Domain.Setting.WELVINIAAudioSetting>(audioSettingByteBackup);
                audioSettingByteBackup = null;
            }
        }


        /// <summary>
        /// The packed bytes are written, replacing any existing file, only when validation passes.
        /// An invalid setting writes nothing and raises no error.
        /// </summary>
        private void SaveAudioSetting(string fullPath)
        {
            try
            {
                if (this.audiosetting.Validate("").Code == ErrorCode.none)
                {
                    byte[] buf = audiosetting.Pack();
                    File.WriteAllBytes(fullPath, buf);
                }
            }
            catch
            {
                throw;
            }
        }
        
        /// <summary>
        /// Generates files from their paths after the file amount is fully available.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <returns>The generate audio file object.</returns>
        private WELVINIAAudioFile GenerateFile(string path)
        {
            // This copies name, path, duration in milliseconds, size and format fields from the
            // WAV format chunk, then disposes the opened file. If the factory result is not a
            // WAVFile, the cast throws and the fallback below is used.
            try
            {
                WELVINIA.Framework.AudioLibrary.AudioFile fileWav = AudioFileFactory.CreateAudioFile(path);

                WELVINIAAudioFile AudFile = new WELVINIAAudioFile() { Name = fileWav.Name, Path = fileWav.Path, Duration = fileWav.Duration.TotalMilliseconds, Size = (int)fileWav.Size, SampleRate = ((WAVFile)fileWav).WaveFmtChunk.SampleRate, BitRate = ((WAVFile)fileWav).WaveFmtChunk.BitRate, Channel = ((WAVFile)fileWav).WaveFmtChunk.Channels };
                fileWav.Dispose();
                return AudFile;
            }
            catch (Exception)
            {
                // The fallback sets only Path. Callers tell this case apart by Duration not being
                // positive.
                WELVINIAAudioFile tempAudioFile = new WELVINIAAudioFile();
                tempAudioFile.Path = path;
                return tempAudioFile;
            }
        }

        /// <summary>
        /// On success the list holds the setting output first and the WAV-status output second, in
        /// the order of the queued transactions. On any other result it is empty, which
        /// DownloadRemoteSetting checks before casting by position.
        /// </summary>
        private List<WELVINIASettingBaseClass> GetAudioSettingAndWavStatusFromUnit()
        {
            List<WELVINIASettingBaseClass> retList = new List<WELVINIASettingBaseClass>();
            try
            {
                WELVINIASession sessionPT330 = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                sessionPT330.AddTransaction(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE, CommandAction.GET);
                sessionPT330.AddTransaction(CommandPairs.WELVINIA_SD_WAVSTATUS, CommandAction.EXECUTE);
                Result result = Authentication.Authenticate(sessionPT330);
                if (result == Result.SUCCESS)
                {
                    retList.Add(sessionPT330.Transactions[0].OutputSetting);
                    retList.Add(sessionPT330.Transactions[1].OutputSetting);
                }
            }
            catch
            {
                throw;

            }
            return retList;
        }
        /// <summary>
        /// On a non-success result this returns a newly constructed info setting instead of null.
        /// Network exceptions are rethrown.
        /// </summary>
        private WELVINIAAudioSourceInfoListSetting GetWavStatusFromUnit()
        {
            WELVINIAAudioSourceInfoListSetting ret;
            try
            {
                WELVINIASession sessionPT330 = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                sessionPT330.AddTransaction(CommandPairs.WELVINIA_SD_WAVSTATUS, CommandAction.EXECUTE);

                Result result = Authentication.Authenticate(sessionPT330);
                if (result == Result.SUCCESS)
                {
                    ret = (WELVINIAAudioSourceInfoListSetting)sessionPT330.Transactions[0].OutputSetting;
                }
                else
                {
                    ret = new WELVINIAAudioSourceInfoListSetting();
                }
            }
            catch
            {
                throw;

            }
            return ret;
        }

        /// <summary>
        /// Method to download the setting file from the device which likes DT330?
        /// </summary>
        public void DownloadRemoteSetting()
        {
            // PT330 builds the remote view from the local table plus the unit's status array. The
            // other devices download both the setting and the status, then mark each slot from the
            // status.
            try
            {
                if (targetDevice is DevicePT330)
                {
                    // This is the same object as audiosetting, not a copy, so every change below
                    // also changes the local setting.
                    RemoteModeAudioSetting = audiosetting;
                    WELVINIAAudioSourceInfoListSetting result = GetWavStatusFromUnit();
                    this.RemoteAudioSourceInforListSetting = result;
                    for (int i = 0; i < RemoteModeAudioSetting.SDMessages.Count; i++)
                    {
                        // The status array must have an entry for every message index used here.
                        RemoteModeAudioSetting.SDMessages[i].Status = result.SourceExistenceStatus[i];
                        if (audiosetting.SDMessages[i].Status != (byte)WELVINIA.Framework.Domain.AudioSetting.StatusAudioFile.Inexistence)
                        {
                            // A slot present on the unit is marked valid, renamed by number, and
                            // given an empty TargetSource. GetSDMessageHaveData and ReflectSetting
                            // then treat it as holding data.
                            RemoteModeAudioSetting.SDMessages[i].IsFileValid = ValidationWavAudioFile.StatusFile.valid;
                            RemoteModeAudioSetting.SDMessages[i].Name = "SDﾒｯｾｰｼﾞ" + (i + 1).ToString("000");
                            RemoteModeAudioSetting.SDMessages[i].Duration = 0;
                            RemoteModeAudioSetting.SDMessages[i].Size = 0;
                            RemoteModeAudioSetting.SDMessages[i].StatusAudioFile = WELVINIA.Framework.Domain.AudioSetting.StatusAudioFile.UpdatedToTheActual;
                            RemoteModeAudioSetting.SDMessages[i].TargetSource = new WELVINIAAudioFile();
                            RemoteModeAudioSetting.SDMessages[i].FileName = RemoteModeAudioSetting.SDMessages[i].ID + ".wav";
                        }
                        else
                        {
                            // An absent slot is replaced with a fresh simple message numbered i +
                            // 1, whose file fields are then cleared.
                            RemoteModeAudioSetting.SDMessages[i] = new WELVINIASimpleSDMessage() { IDInNo = i + 1, Name = "SDﾒｯｾｰｼﾞ" + (i + 1).ToString("000") };
                            RemoteModeAudioSetting.SDMessages[i].FileName = "";
                            RemoteModeAudioSetting.SDMessages[i].Path = "";
                            RemoteModeAudioSetting.SDMessages[i].TargetSource = null;
                            RemoteModeAudioSetting.SDMessages[i].Frequency = 0;
                        }
                    }
                }
                else
                {
                    // This result holds the remote setting first and the status list second, or is
                    // empty when authentication did not succeed.
                    List<WELVINIASettingBaseClass> result = GetAudioSettingAndWavStatusFromUnit();
                    if (result.Count > 0)
                    {
                        // The casts rely on the positional order fixed in
                        // GetAudioSettingAndWavStatusFromUnit.
                        RemoteModeAudioSetting = (WELVINIAAudioSetting)result[0];
                        RemoteAudioSourceInforListSetting = (WELVINIAAudioSourceInfoListSetting)result[1];
                        //Fake with existence status
                        if (RemoteModeAudioSetting.Validate("").Code == ErrorCode.none)
                        {
                            // Slots are marked from the status array only when the remote setting
                            // is valid. An invalid setting keeps its messages as received.
                            for (int i = 0; i < RemoteModeAudioSetting.SDMessages.Count; i++)
                            {
                                RemoteModeAudioSetting.SDMessages[i].Status = RemoteAudioSourceInforListSetting.SourceExistenceStatus[i];
                                // A present slot gets an empty TargetSource and the name
                                // "<ID>.wav". An absent one has its file fields cleared and
                                // Frequency zeroed.
                                if (RemoteModeAudioSetting.SDMessages[i].Status != (byte)WELVINIA.Framework.Domain.AudioSetting.StatusAudioFile.Inexistence)
                                {
                                    RemoteModeAudioSetting.SDMessages[i].TargetSource = new WELVINIAAudioFile();
                                    RemoteModeAudioSetting.SDMessages[i].FileName = RemoteModeAudioSetting.SDMessages[i].ID + ".wav";
                                }
                                else
                                {
                                    RemoteModeAudioSetting.SDMessages[i].FileName = "";
                                    RemoteModeAudioSetting.SDMessages[i].Path = "";
                                    RemoteModeAudioSetting.SDMessages[i].TargetSource = null;
                                    RemoteModeAudioSetting.SDMessages[i].Frequency = 0;
                                }
                            }
                            
                        }
                        // This playlist repair runs whether or not validation passed, using the
                        // same 127-slot rule as Load.
                        for (int i = 1; i <= RemoteModeAudioSetting.PlayLists.Count; i++)
                        {
                            for (int j = 1; j < 128; j++)
                            {
                                if (RemoteModeAudioSetting.PlayLists[i - 1].Items[j - 1].SDMessage == null)
                                {
                                    RemoteModeAudioSetting.PlayLists[i - 1].Items[j - 1] = new DMRSDMessageInPlayList() { SDMessage = new DMRSDMessage(0), OrderInPlaylist = j };
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Set only by DownloadRemoteSetting. While it is null, ReflectSetting returns false.
        /// </summary>
        public WELVINIAAudioSetting RemoteModeAudioSetting { get; set; }

        /// <summary>
        /// Holds the unit's per-slot existence status. ReflectSetting reads it, and updates its
        /// entries as it queues deletes.
        /// </summary>
        public WELVINIAAudioSourceInfoListSetting RemoteAudioSourceInforListSetting { get; set; }

        /// <summary>
        /// Saves the audio setting as a CSV file to the selected path.
        /// </summary>
        /// <param name="path">The path of the CSV file.</param>
        /// <returns>True if the process is a success, false otherwise.</returns>
        public bool SaveCSV(string path)
        {
            try
            {
                // The CSV text is produced by the setting itself, keyed by the target device's ID,
                // and written in the Shift_JIS encoding, replacing any existing file. The method
                // returns true or throws; it never returns false.
                string csv = audiosetting.PackCSV(targetDevice.ID);
                File.WriteAllText(path, csv, Encoding.GetEncoding("shift_jis"));
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
