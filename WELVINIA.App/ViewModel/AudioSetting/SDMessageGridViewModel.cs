/*
 * Backs a grid of numbered SD message slots for an audio setting, where each slot can hold an
 * audio file, and keeps the grid in step with the owning workspace's settings and library lists.
 * Files dropped onto the grid, or staged in Data and placed by a selection, go through
 * RegisMultiSDMessage, which fills consecutive slots from a start slot and asks before
 * overwriting. Download, upload and delete commands take a 1-based slot number. Each one runs a
 * device session through Utilities.Authentication.Authenticate and changes local state only when
 * the session returns Ok. Slot objects are WELVINIASimpleSDMessage when the device is a
 * DevicePT330 and DMRSDMessage otherwise, and the code casts every slot to DMRSDMessage.
 */
using WELVINIA.App.View.AudioSetting;
using WELVINIA.Framework.AudioLibrary;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Behavior;
using WELVINIA.Infrastructure.Behavior.BehaviorWol;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.MVVM.Messaging;
using WELVINIA.Infrastructure.Utilities.Network;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    public class SDMessageGridViewModel : WELVINIAFileGridViewModel, IDropTarget
    {
        /// <summary>
        /// Raised with a slot's current TargetSource just before RegisMultiSDMessage overwrites
        /// that slot, so listeners get the file that is being replaced.
        /// </summary>
        public event Action<WELVINIAAudioFile> UpdateLibrary;
        /// <summary>
        /// Owning workspace that supplies Setting, LibraryFolder, SDFolder and Data. Only the two
        /// workspace constructors set it, and Files, the commands and registration all read through
        /// it.
        /// </summary>
        private SDMessageRegistrationWorkSpaceViewModel father;
        /// <summary>
        /// Read by the upload command at IDInNo - 1: a value of 2 skips the overwrite prompt, and
        /// any other value asks first.
        /// </summary>
        public WELVINIAAudioSourceInfoListSetting SourceInfoListSetting { get; set; }
        private SortableObservableCollection<WELVINIAAudioFile> files;
        private ICommand downloadItemCommand, uploadItemCommand, deleteItemCommand;
        private bool enableRemoteMode;
        private ICommand selectionChangedCommand;
        /// <summary>
        /// Created once per instance. It supplies session credentials and decides which slot type
        /// is built (PT330 or not).
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();
        /// <summary>
        /// Files waiting to be placed by the next selection change. RegisMultiSDMessage removes
        /// them from this list as it places them.
        /// </summary>
        private SortableObservableCollection<WELVINIAAudioFile> data;

        /// <summary>
        /// Returns the 0-based position of the first slot with no TargetSource, or 255 when every
        /// slot has one. For example, if slots 0 and 1 hold files and slot 2 does not, the result
        /// is 2. The cast throws if any slot is not a DMRSDMessage.
        /// </summary>
        public int NumberSDMessageHasData
        {
            get
            {
                // Copies the slots into a new collection, so reading this property does not change
                // Files.
                ObservableCollection<DMRSDMessage> lists = new ObservableCollection<DMRSDMessage>(Files.Cast<DMRSDMessage>());
                for (int i = 0; i < lists.Count; i++)
                {
                    if (lists[i].TargetSource == null)
                        return i;
                }
                return 255;
            }
        }
        public override SortableObservableCollection<WELVINIAAudioFile> Files
        {
            get
            {
                // Every read in remote mode broadcasts the remote flag on the "Remote" channel,
                // even when the list is already built.
                if (EnableRemoteMode)
                    Messenger.Default.Send("Remote_Message/" + EnableRemoteMode, "Remote");
                // Built lazily, once, from the settings' SDMessages. After that the same list is
                // reused until the setter replaces it.
                if (files == null)
                {
                    try
                    {
                        files = new SortableObservableCollection<WELVINIAAudioFile>();
                        if (!EnableRemoteMode)
                        {
                            foreach (var item in father.Setting.audiosetting.SDMessages)
                                 files.Add(item);
                        }
                        else
                        {
                            // In remote mode the slots are added and then each one is assigned
                            // again from the same settings list. The i >= files.Count check keeps
                            // that second pass inside the built list.
                            foreach (var item in father.Setting.audiosetting.SDMessages)
                                files.Add(item);
                            for (int i = 0; i < father.Setting.audiosetting.SDMessages.Count; i++)
                            {
                                if (i >= files.Count)
                                    break;
                                else
                                files[i] = father.Setting.audiosetting.SDMessages[i];
                            }
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }                  
                }
                return files;
            }
            set
            {
                // SetProperty stores the new list and raises a change notification for "Files".
                SetProperty(ref files, value, "Files");
            }
        }

        /// <summary>
        /// Uses the base class's library-folder setup and leaves father unset, so members that read
        /// father cannot be used on an instance built this way.
        /// </summary>
        public SDMessageGridViewModel(WELVINIAFolder libraryFolder, ObservableCollection<CommandViewModel> commands, bool enabledrop) : base(libraryFolder, commands, enabledrop)
        {

        }

        public SDMessageGridViewModel(SDMessageRegistrationWorkSpaceViewModel sDMessageRegistrationWorkSpaceViewModel, ObservableCollection<CommandViewModel> commands, bool enableDrop)
        {
            this.father = sDMessageRegistrationWorkSpaceViewModel;
            this.Commands = commands;
            this.EnableDrop = enableDrop;
        }

        /// <summary>
        /// Setting EnableRemoteMode through its property also broadcasts the flag. It is set last,
        /// after father, so a later read of Files in remote mode has a workspace to build from.
        /// </summary>
        public SDMessageGridViewModel(SDMessageRegistrationWorkSpaceViewModel sDMessageRegistrationWorkSpaceViewModel, ObservableCollection<CommandViewModel> commands, bool enableDrop, bool enableRemoteMode)
        {
            this.father = sDMessageRegistrationWorkSpaceViewModel;
            this.Commands = commands;
            this.EnableDrop = enableDrop;
            this.EnableRemoteMode = enableRemoteMode;
        }

        public override string DisplayName => "SD Message";
        #region IDropTarget
        /// <summary>
        /// Acts only when dropping is enabled and data is present. Only files that are both VALID
        /// and CAN_REGISTER are kept, sorted by Name, and placed from the slot at the drop's insert
        /// index.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            try
            {
                if (EnableDrop)
                {
                    if (dropInfo.Data != null)
                    {
                        // Each dragged item is cast to WELVINIAAudioFile, so an item of any other
                        // type throws here.
                        ObservableCollection<WELVINIAAudioFile> list = new ObservableCollection<WELVINIAAudioFile>();
                        foreach (var item in dropInfo.Data as System.Collections.IList)
                        {
                            list.Add((WELVINIAAudioFile)item);
                        }
                        // This local list hides the Files field. It only holds the filtered drop
                        // before it goes to RegisMultiSDMessage.
                        SortableObservableCollection<WELVINIAAudioFile> files = new SortableObservableCollection<WELVINIAAudioFile>(
                            list.Where(p => p.IsFileValid == ValidationWavAudioFile.StatusFile.VALID && p.StatusAudioFile == StatusAudioFile.CAN_REGISTER).ToList());
                        files.Sort(p => p.Name);
                        // With more than one file the overwrite prompt offers "Yes to all", and
                        // with one file it is a plain Yes/No. An empty result places nothing.
                        if (files.Count > 1)
                            RegisMultiSDMessage(files, dropInfo.InsertIndex, false);
                        else if (files.Count == 1)
                            RegisMultiSDMessage(files, dropInfo.InsertIndex, true);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #region DownloadItemCommand
        public ICommand DownloadItemCommand
        {
            get
            {
                if (downloadItemCommand == null)
                    downloadItemCommand = new DelegateCommand((param) => OnDownloadItemCommand(param));
                return downloadItemCommand;
            }
        }

        /// <summary>
        /// param is a 1-based slot number. The rename dialog collects a file name, and its Close
        /// callback downloads that slot's audio into the default library folder under the name.
        /// </summary>
        private void OnDownloadItemCommand(object param)
        {
            if (param != null)
            {
                try
                {
                    ReNameDialogView renamedialog = new ReNameDialogView();
                    WELVINIAFolder defaultFolder = FolderFactory.GetDefaultLibraryFolder();
                    string pathdefault = defaultFolder.Path;
                    // Convert.ToInt16 accepts a boxed number or a numeric string. Slot 3, for
                    // example, reads Files[2].
                    int index = Convert.ToInt16(param);
                    ReNameDialogViewModel reNameDialogViewModel = new ReNameDialogViewModel((DMRSDMessage)Files[index - 1], pathdefault, Mode.Download);
                    // Runs when the rename dialog reports a name. An early return in this callback
                    // skips renamedialog.Close(), so the dialog stays open.
                    reNameDialogViewModel.Close += (name) =>
                    {
                        bool isDownload = true;
                        string path = pathdefault + "//" + name;
                        if (!String.IsNullOrEmpty(name))
                        {
                            // Stops the download when the chosen name matches a library file that
                            // is still REGISTERING to a slot.
                            var file = father.LibraryFolder.Files.FirstOrDefault(p => p.Name == name);
                            if (file != null && file.StatusAudioFile == StatusAudioFile.REGISTERING)
                            {
                                CustomMessageBox.ShowDialogError(Resources.ErrorCodeInvalidFileName);
                                return;
                            }
                        }
                        // If a file already exists at that path, the user must agree to replace
                        // it. On Yes the file on disk is deleted and every library entry with the
                        // same name is removed, so the downloaded copy is the only entry left.
                        if (File.Exists(path))
                        {
                            var resultmsg = CustomMessageBox.ShowDialog(Resources.ConfirmAudioAlreadyRegsitered, Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning);
                            if (resultmsg != WELVINIAMessageBoxResult.Yes)
                            {
                                isDownload = false;
                            }
                            else
                              if (resultmsg == WELVINIAMessageBoxResult.Yes)
                            {
                                File.Delete(path);
                                var filerm = father.LibraryFolder.Files.Where(p => p.Name == name).ToList();
                                filerm.ForEach(p => father.LibraryFolder.Files.Remove(p));
                            }

                        }
                        if (isDownload) { 
                        // A single READ transaction for the slot's sound source.
                        // ReceivingAudioFilePath tells it where to write the audio.
                        WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                        WELVINIASoundSourceDownloadSetting soundSourceDownloadSetting = new WELVINIASoundSourceDownloadSetting((DMRSDMessage)Files[index - 1]);
                        soundSourceDownloadSetting.ReceivingAudioFilePath = path;
                        session.AddTransaction(CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.READ, soundSourceDownloadSetting);                     
                        if (Utilities.Authentication.Authenticate(session) == Result.Ok)
                        {
                            var outputsetting = (WELVINIASoundSourceSetting)session.Transactions[0].OutputSetting;
                            // The device's SourceID is 1-based, so subtracting 1 gives the
                            // settings index. For example, SourceID 5 maps to SDMessages[4].
                            int numberSDMessage = Convert.ToInt32(outputsetting.SourceID) - 1;
                                try
                                {
                                    // The success message appears before the library is updated,
                                    // so the user sees it even if the steps below fail.
                                    CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                                    // The new file is added to the owning workspace's library,
                                    // which is then replaced by a fresh collection holding the
                                    // same items. A separate file object is also added to the
                                    // library of the first workspace in the parent's list.
                                    father.LibraryFolder.Files.Add(new WELVINIAAudioFile().CreateFileAudio(path));
                                    father.LibraryFolder.Files = new SortableObservableCollection<WELVINIAAudioFile>(father.LibraryFolder.Files);
                                    WELVINIAAudioFile audioFile = new WELVINIAAudioFile().CreateFileAudio(path);
                                    ((LibraryRegistrationWorkspaceViewModel)father.father.Workspaces[0]).LibraryFolder.Files.Add(audioFile);
                                }
                                catch (Exception)
                                {
                                    // If the library update throws, the matching settings slot
                                    // gets a placeholder source: its path is the chosen name,
                                    // duration and size are 0, and its validity is OTHERS.
                                    father.Setting.audiosetting.SDMessages[numberSDMessage].TargetSource = new WELVINIAAudioFile();
                                    father.Setting.audiosetting.SDMessages[numberSDMessage].TargetSource.Path = name;
                                    father.Setting.audiosetting.SDMessages[numberSDMessage].Duration = 0;
                                    father.Setting.audiosetting.SDMessages[numberSDMessage].Size = 0;
                                    father.Setting.audiosetting.SDMessages[numberSDMessage].IsFileValid = ValidationWavAudioFile.StatusFile.OTHERS;
                                }
                                
                            }
                        }
                            renamedialog.Close();
                    };
                    renamedialog.DataContext = reNameDialogViewModel;
                    renamedialog.ShowDialog();
                }
                catch (Exception) { CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess); }
            }
        }

        #endregion DownloadItemCommand

        #region UploadItemCommand
        public ICommand UploadItemCommand
        {
            get
            {
                if (uploadItemCommand == null)
                    uploadItemCommand = new DelegateCommand((param) => OnUploadItemCommand(param));
                return uploadItemCommand;
            }
        }

        /// <summary>
        /// param is a 1-based slot number. Only a slot whose file is still REGISTERING (placed
        /// locally but not yet sent) is uploaded.
        /// </summary>
        private void OnUploadItemCommand(object param)
        {
            if (param != null)
            {
                try
                {
                    bool iscontinue = true;
                    int index = Convert.ToInt16(param);
                    WELVINIAAudioFile audiofile = Files[index - 1];
                    if (audiofile != null && audiofile.StatusAudioFile == StatusAudioFile.REGISTERING)
                    {
                        // Existence status is indexed by the slot's IDInNo - 1. A value other than
                        // 2 asks the user to confirm replacing what is on the device, and Cancel
                        // ends the upload.
                        if (SourceInfoListSetting.SourceExistenceStatus[audiofile.IDInNo - 1] != 2)
                        {
                            if (CustomMessageBox.ShowDialog(string.Format(Resources.ConfirmUploadToRegisteredSDMessage, ((DMRSDMessage)audiofile).ID), Resources.TitleMessageWarning, WELVINIAMessageBoxButton.OKCancel, MessageBoxImage.Warning) == WELVINIAMessageBoxResult.Cancel)
                            {
                                iscontinue = false;
                            }
                        }
                        else
                        {
                            iscontinue = true;
                        }
                        if (iscontinue)
                        {
                            // Two transactions run in order: an SD check, then a write of the
                            // slot's sound source.
                            WELVINIASession session = new WELVINIASessionAudioUploading(targetDevice.UserName, targetDevice.Password, targetDevice);
                            WELVINIASoundSourceSetting soundSourceSetting = new WELVINIASoundSourceSetting((DMRSDMessage)audiofile);
                            session.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.UPLOAD, null);
                            session.AddTransaction(CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.WRITE, soundSourceSetting);
                                Result result = Utilities.Authentication.Authenticate(session);
                            if (result == Result.Ok)
                            {
                                // After a successful upload, the library file that the slot
                                // pointed to is set back to VALID and CAN_REGISTER, so it can be
                                // placed again.
                                if (((DMRSDMessage)Files[index - 1]).TargetSource != null)
                                {
                                    var file = father.LibraryFolder.Files.FirstOrDefault(f => f.Name == ((DMRSDMessage)Files[index - 1]).TargetSource.Name);
                                    if (file != null)
                                    {
                                        file.IsFileValid = ValidationWavAudioFile.StatusFile.VALID;
                                        file.StatusAudioFile = StatusAudioFile.CAN_REGISTER;
                                    }
                                }
                                // The slot is then reset to an empty placeholder of the device's
                                // slot type. Its name is the fixed prefix plus the slot number
                                // padded to three digits (slot 7 gives "007"), and its FileName is
                                // its ID plus ".wav". The reset is written to both the settings
                                // list and SDFolder.
                                if (targetDevice is DevicePT330)
                                {
                                    WELVINIASimpleSDMessage sDMessage = new WELVINIASimpleSDMessage(index)
                                    {
                                        Name = "SDﾒｯｾｰｼﾞ" + index.ToString("000"),
                                        Frequency = 1,
                                        TargetSource = new WELVINIAAudioFile(),
                                        Status = 0
                                    };
                                    father.Setting.audiosetting.SDMessages[index - 1] = sDMessage;
                                    father.SDFolder.Files[index - 1] = sDMessage;
                                    ((WELVINIASimpleSDMessage)father.SDFolder.Files[index - 1]).FileName = ((WELVINIASimpleSDMessage)father.SDFolder.Files[index - 1]).ID + ".wav";
                                }
                                else
                                {
                                    DMRSDMessage sDMessage = new DMRSDMessage(index)
                                    {
                                        Name = "SDﾒｯｾｰｼﾞ" + index.ToString("000"),
                                        Frequency = 1,
                                        TargetSource = new WELVINIAAudioFile(),
                                        Status = 0
                                    };
                                    father.Setting.audiosetting.SDMessages[index - 1] = sDMessage;
                                    father.SDFolder.Files[index - 1] = sDMessage;
                                    ((DMRSDMessage)father.SDFolder.Files[index - 1]).FileName = ((DMRSDMessage)father.SDFolder.Files[index - 1]).ID + ".wav";
                                }
                                
                                // Marks the slot's existence status as 0 in the remote source
                                // list. This is a different list from the one
                                // SourceInfoListSetting gave for the prompt above.
                                father.Setting.RemoteAudioSourceInforListSetting.SourceExistenceStatus[index - 1] = 0;
                                CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                            }
                            else if (result == Result.SourceNotExist && !(targetDevice is DevicePT330))
                            {
                                // When the device reports SourceNotExist, except on a PT330, a
                                // second session deletes the slot's source and writes the whole
                                // audio setting. IsThrowNetworkException is turned off for it, and
                                // its result is not checked.
                                WELVINIASession session1 = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                                session1.IsThrowNetworkException = false;
                                WELVINIASoundSourceDownloadSetting sDownloadSetting = new WELVINIASoundSourceDownloadSetting((DMRSDMessage)audiofile);
                                session1.AddTransaction(CommandPairs.WELVINIA_SOUND_DEL, CommandAction.UPLOAD, sDownloadSetting);
                                session1.AddTransaction(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE, CommandAction.WRITE, father.Setting.audiosetting);
                                Utilities.Authentication.Authenticate(session1);
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception during the upload, including a bad slot number, ends in this
                    // one error message.
                    CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
                }
            }
        }

        #endregion UploadItemCommand

        #region DeleteItemCommand

        public ICommand DeleteItemCommand
        {
            get
            {
                if (deleteItemCommand == null)
                    deleteItemCommand = new DelegateCommand((param) => OnDeleteItemCommand(param));
                return deleteItemCommand;
            }
        }

        /// <summary>
        /// Asks for confirmation, then sends a delete transaction for the given 1-based slot. Only
        /// if that returns Ok are the grid slot and the settings slot each replaced by a new empty
        /// message with the same 1-based number.
        /// </summary>
        private void OnDeleteItemCommand(object param)
        {
            if (param != null)
            {
                try
                {
                    if (CustomMessageBox.ShowDialog(Resources.ConfirmDeleteFile, Resources.TitleMessageQuestion, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Question) == WELVINIAMessageBoxResult.Yes)
                    {
                        // The session uses a newly created device, but the slot type below is
                        // chosen from targetDevice.
                        Device device = DeviceFactory.CreateDevice();
                        int index = Convert.ToInt16(param) - 1;
                        WELVINIASession session = new WELVINIASession(device.UserName, device.Password, device);
                        WELVINIASoundSourceDownloadSetting soundSourceDownloadSetting = new WELVINIASoundSourceDownloadSetting((DMRSDMessage)Files[index]);
                        session.AddTransaction(CommandPairs.WELVINIA_SOUND_DEL, CommandAction.UPLOAD, soundSourceDownloadSetting);
                        if (Utilities.Authentication.Authenticate(session) == Result.Ok)
                        {
                            // The grid and the settings list each get their own new object here,
                            // unlike registration, where both lists share one object.
                            Files[index] = targetDevice is DevicePT330 ? new WELVINIASimpleSDMessage(index + 1) : new DMRSDMessage(index + 1);
                            father.Setting.audiosetting.SDMessages[index] = targetDevice is DevicePT330 ? new WELVINIASimpleSDMessage(index + 1) : new DMRSDMessage(index + 1);
                            CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                        }
                    }
                }
                catch (Exception)
                { CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess); }

            }
        }
        #endregion

        #region Update
        /// <summary>
        /// The setter stores the flag and then broadcasts "Remote_Message/True" or
        /// "Remote_Message/False" on the "Remote" channel.
        /// </summary>
        public bool EnableRemoteMode
        {
            set
            {
                SetProperty(ref enableRemoteMode, value, "EnableRemoteMode");
                Messenger.Default.Send("Remote_Message/" + value, "Remote");
            }
            get
            {
                return enableRemoteMode;
            }
        }

        /// <summary>
        /// Creates a new device from the factory on every read instead of using targetDevice.
        /// </summary>
        public bool IsDevice330
        {
            get
            {
                if (DeviceFactory.CreateDevice() is DevicePT330)
                    return true;
                return false;
            }
        }

        public ICommand SelectionChangedCommand
        {
            get
            {
                if (selectionChangedCommand == null)
                    selectionChangedCommand = new DelegateCommand((param) => OnSelectionChangedCommand(param));
                return selectionChangedCommand;
            }
        }

        /// <summary>
        /// param is the slot that was selected. Its 1-based IDInNo chooses where the staged files
        /// in Data start.
        /// </summary>
        private void OnSelectionChangedCommand(object param)
        {
            if (param == null)
                return;
           
            // Data is never null here, because its getter creates an empty list on demand.
            if (Data != null)
            {
                int index = ((DMRSDMessage)param).IDInNo;
                // Sends the staged count on the "UnselectAllCells" channel before placement
                // starts.
                Messenger.Default.Send(Data.Count.ToString(), "UnselectAllCells");
                if (Data.Count > 1)
                    RegisMultiSDMessage(Data, index - 1, false);
                else if (Data.Count == 1)
                    RegisMultiSDMessage(Data, index - 1, true);
                // Afterwards the workspace gets a fresh, empty Data list, whatever the prompts
                // decided.
                father.Data = new SortableObservableCollection<WELVINIAAudioFile>();
            }
        }
       
        #endregion                
        
        /// <summary>
        /// Places the files in list into consecutive slots, starting at the 0-based index, and
        /// removes each file from list once it is handled. It calls itself once per file, so
        /// recursion depth grows with the length of list. It stops when list is empty or index
        /// passes the last slot, and any file left over stays in list.
        /// </summary>
        private void RegisMultiSDMessage(ObservableCollection<WELVINIAAudioFile> list, int index, bool isSingle)
        {
            try
            {
                if (list.Count <= 0)
                    return;
                if (index >= Files.Count)
                    return;
                // An empty slot is filled without a prompt. An occupied slot (one with a
                // TargetSource) asks first, with "Yes to all" offered only when isSingle is false.
                if (((DMRSDMessage)Files[index]).TargetSource != null)
                {
                    string message = string.Format(Resources.ConfirmOverwriteSDMessage, ((DMRSDMessage)Files[index]).ID, ((DMRSDMessage)Files[index]).FileName);
                    WELVINIAMessageBoxResult welviNiaMessageBoxResult;
                    if (!isSingle)
                        welviNiaMessageBoxResult = CustomMessageBox.ShowDialogYesToAll(message, Resources.TitleMsgWarning, Resources.ButtonYesToAllOverwrite, MessageBoxImage.Warning);
                    else
                        welviNiaMessageBoxResult = CustomMessageBox.ShowDialog(message, Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning);

                    // "Yes to all" places every remaining file in order without more prompts. A
                    // slot that is used in a playlist is skipped, but its file is still used up
                    // and the index still moves on. After that, list is cleared even if the last
                    // slot was reached first.
                    if (welviNiaMessageBoxResult == WELVINIAMessageBoxResult.YesToAllOverwrite)
                    {
                        foreach (var item in list)
                        {
                            // Example: 3 files from index 4 with 5 slots in total. Files 1 and 2
                            // go to slots 4 and 5, then index 6 ends the loop, and file 3 is
                            // dropped when list is cleared.
                            if (index >= Files.Count)
                                break;
                            if (!((DMRSDMessage)Files[index]).IsRegisterInPlaylist)
                            {
                                if (UpdateLibrary != null)
                                    UpdateLibrary(((DMRSDMessage)Files[index]).TargetSource);
                                RegisSDMessage(item, index);
                            }
                            index++;
                        }
                        var lists = list.ToList();
                        lists.ForEach(p => list.Remove(p));
                    }
                    else if (welviNiaMessageBoxResult == WELVINIAMessageBoxResult.Yes)
                    {
                        // Yes overwrites only this slot and moves to the next, so the next
                        // occupied slot prompts again. isSingle is passed on unchanged.
                        WELVINIAAudioFile dr = list[0];
                        if (UpdateLibrary != null)
                            UpdateLibrary(((DMRSDMessage)Files[index]).TargetSource);
                        RegisSDMessage(dr, index);
                        list.Remove(dr);
                        RegisMultiSDMessage(list, index + 1, isSingle);
                    }
                    else if (welviNiaMessageBoxResult == WELVINIAMessageBoxResult.No)
                    {
                        // No keeps the slot, drops the first file and moves on. Any other result,
                        // such as closing the prompt, stops placement and leaves list untouched.
                        WELVINIAAudioFile dr = list[0];
                        list.Remove(dr);
                        RegisMultiSDMessage(list, index + 1, isSingle);
                    }
                }
                else
                {
                    // Example: files A and B from index 2, with slot 2 empty. A goes to slot 2 at
                    // once, and then B is tried at slot 3.
                    WELVINIAAudioFile dr = list[0];
                    RegisSDMessage(dr, index);
                    list.Remove(dr);
                    RegisMultiSDMessage(list, index + 1, isSingle);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Wraps item in the device's slot type with the 1-based number index + 1 and stores the
        /// same object in both Files[index] and the settings list. The source file and the new slot
        /// are both marked REGISTERING until an upload succeeds.
        /// </summary>
        private void RegisSDMessage(WELVINIAAudioFile item, int index)
        {
            try
            {
                item.StatusAudioFile = StatusAudioFile.REGISTERING;
                DMRSDMessage sdmessage;
                if (targetDevice is DevicePT330)
                    sdmessage = new WELVINIASimpleSDMessage(item, index + 1);
                else
                    sdmessage = new DMRSDMessage(item, index + 1);
                sdmessage.IsFileValid = ValidationWavAudioFile.StatusFile.VALID;
                sdmessage.StatusAudioFile = StatusAudioFile.REGISTERING;
                Files[index] = sdmessage;
                father.Setting.audiosetting.SDMessages[index] = sdmessage;
                // Playlist entries hold their own SDMessage objects. Each one whose IDInNo matches
                // this slot is pointed at the new TargetSource, so playlists play the new file.
                for (int i = 0; i < father.Setting.audiosetting.PlayLists.Count; i++)
                {
                    foreach (var sd in father.Setting.audiosetting.PlayLists[i].Items)
                    {
                        if (sd.SDMessage.IDInNo == father.Setting.audiosetting.SDMessages[index].IDInNo)
                        {
                            sd.SDMessage.TargetSource = sdmessage.TargetSource;
                        }
                    }
                }
                item.StatusAudioFile = StatusAudioFile.REGISTERING;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Files staged for the next selection change. The setter sorts the given list by Name
        /// before storing it, so a null value throws.
        /// </summary>
        public SortableObservableCollection<WELVINIAAudioFile> Data
        {
            set
            {
                value.Sort(p => p.Name);
                SetProperty(ref data, value, "Data");
            }
            get
            {
                if (data == null)
                    data = new SortableObservableCollection<WELVINIAAudioFile>();
                return data;
            }

        }
    }
}
