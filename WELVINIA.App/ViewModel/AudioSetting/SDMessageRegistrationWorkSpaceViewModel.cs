/*
 * Drives the SD message registration tab of the audio settings window. It pairs a library list of
 * WAV files (LibraryFolder) with a grid of numbered SD message slots (SDFolder). Overrides of the
 * base workspace carry out each action: clear, delete, rename, trim, play, property, export and
 * select all. The CanDoAction* overrides enable those actions from the current selection in the
 * two lists. Every change to library entries is copied by hand into father.AudioSetting and into
 * the library list of the workspace at father.Workspaces[0], so paths that touch father need a
 * constructor that sets it. Export copies a slot's source file on a worker thread behind a modal
 * progress dialog that can cancel it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain;
using System.Collections.ObjectModel;
using System.Threading;

using System.Windows.Input;
using System.IO;
using System.Windows;
using WELVINIA.Framework.AudioLibrary;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.App.View;
using WELVINIA.App.View.AudioSetting;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM.Messaging;
using System.ComponentModel;
using WELVINIA.Infrastructure.Behavior;
using System.Windows.Threading;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    public class SDMessageRegistrationWorkSpaceViewModel : AudioSettingWorkspaceViewModel
    {
		/// <summary>
		/// Worker thread of the export in progress; the cancel handler reads it to abort and join
		/// that thread.
		/// </summary>
		private Thread newthread;
        /// <summary>
        /// Progress dialog of the export in progress; the worker's completion callbacks or the
        /// cancel handler close it, always on the UI thread.
        /// </summary>
        ShowProgress showprogress;
        /// <summary>
        /// Full path of the file Export is writing; it is set before the write and emptied after
        /// the library lists are updated, so the cancel handler deletes only a file from an
        /// unfinished export.
        /// </summary>
        private String currentFileCopy;
        /// <summary>
        /// Owning main view model, the source of AudioSetting and Workspaces; the code casts
        /// Workspaces[0] to LibraryRegistrationWorkspaceViewModel each time, so that workspace must
        /// stay at index 0.
        /// </summary>
        public AudioSettingMainViewModel father;
		
		/// <summary>
		/// Created once per instance; when it is a DevicePT330 the tab caption, panel caption and
		/// the kind of object that replaces a cleared slot all change.
		/// </summary>
		private  Device targetDevice = DeviceFactory.CreateDevice();
		
		/// <summary>
		/// Uses the default library folder and binds both lists to Commands rather than
		/// CommandContextMenus; father and Setting stay unset here.
		/// </summary>
		public SDMessageRegistrationWorkSpaceViewModel()
        {
            WELVINIAFolder libraryFolder = FolderFactory.GetDefaultLibraryFolder();
            LibraryFolder = new LibraryFolderViewModel(libraryFolder, Commands, false) { IsAllowDrag = true };
            LibraryFolder.Refresh += LibraryFolder_Refresh;

            SDFolder = new SDMessageGridViewModel(libraryFolder, Commands, true);
            SDFolder.UpdateLibrary += SDFolder_UpdateLibrary;
        }

        /// <summary>
        /// Syncs the displayed library with the files now in LibraryFolder.Folder, matching only by
        /// Name: names gone from the folder are removed, new names are appended. Example: list {a,
        /// b}, folder {b, c} gives a removed and c added.
        /// </summary>
        void LibraryFolder_Refresh(object sender, EventArgs e)
        {
            if (LibraryFolder.Folder != null)
            {
                // Snapshot of the folder's files, taken once so every comparison below uses the
                // same set.
                ObservableCollection<WELVINIAAudioFile> libSave = new ObservableCollection<WELVINIAAudioFile>(LibraryFolder.Folder.Files());
                // ToList materialises the matches before any Remove, because removing from a
                // collection while it is being enumerated throws.
                var removeList = LibraryFolder.Files.Where(p => !libSave.Any(g => g.Name == p.Name)).ToList();
                removeList.ForEach(p => LibraryFolder.Files.Remove(p));
                // The same removal is applied to the library list of the registration workspace so
                // both tabs show the same files.
                var removeListSDMessage = ((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Where(p => !libSave.Any(g => g.Name == p.Name)).ToList();
                removeListSDMessage.ForEach(p => ((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Remove(p));

                foreach (WELVINIAAudioFile item in libSave)
                {
                    // Only names not already listed are added, so a refresh never duplicates an
                    // entry; each new file is pushed into all three lists together.
                    if (LibraryFolder.Files.FirstOrDefault(p => p.Name == item.Name) == null)
                    {
                        LibraryFolder.Files.Add(item);
						father.AudioSetting.LibraryFiles.Add(item);
                        ((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Add(item);
                    
                    }
                }
                // A new collection instance with the same items replaces Files, so bindings on
                // Files receive a fresh object.
                LibraryFolder.Files = new SortableObservableCollection<WELVINIAAudioFile>(LibraryFolder.Files);
            }
        }

        /// <summary>
        /// Shares father's AudioSetting as Setting and its library folder; both lists use the
        /// context-menu commands, and the grid is built from this workspace with remote mode off.
        /// </summary>
        public SDMessageRegistrationWorkSpaceViewModel(AudioSettingMainViewModel father) 
        {
			this.father = father;
			Setting = father.AudioSetting;
            WELVINIAFolder libraryFolder = father.AudioSetting.LibraryFolder;
            LibraryFolder = new LibraryFolderViewModel(libraryFolder, CommandContextMenus, false){IsAllowDrag = true};
            LibraryFolder.Refresh += LibraryFolder_Refresh;

            SDFolder = new SDMessageGridViewModel(this, CommandContextMenus, true, false);
            SDFolder.UpdateLibrary += SDFolder_UpdateLibrary;
        }

        /// <summary>
        /// Same as the father-only constructor, except that remoteMode is passed to the grid and,
        /// when it is true and a remote source list setting exists, the grid uses that setting.
        /// </summary>
        public SDMessageRegistrationWorkSpaceViewModel(AudioSettingMainViewModel father, bool remoteMode)
        {
            this.father = father;
            Setting = father.AudioSetting;
            WELVINIAFolder libraryFolder = father.AudioSetting.LibraryFolder;
            LibraryFolder = new LibraryFolderViewModel(libraryFolder, CommandContextMenus, false) { IsAllowDrag = true };
            LibraryFolder.Refresh += LibraryFolder_Refresh;

            SDFolder = new SDMessageGridViewModel(this, CommandContextMenus, true, remoteMode);
            if (remoteMode && this.father.AudioSetting.RemoteAudioSourceInforListSetting != null)
                SDFolder.SourceInfoListSetting = this.father.AudioSetting.RemoteAudioSourceInforListSetting;
            SDFolder.UpdateLibrary += SDFolder_UpdateLibrary;
        }

		#region Append Area
		/// <summary>
		/// The getter depends only on the device type; the setter writes to the base property, but
		/// this getter never reads it back.
		/// </summary>
		public override String DisplayName
		{
			get
			{
				if (targetDevice is DevicePT330)
					return Resources.AudioSetting_Tab_SDMessageRegistration330;
				
				return Resources.AudioSetting_Tab_SDMessageRegistration;
			}

			set { base.DisplayName = value; }
		}

		/// <summary>
		/// Caption of the SD message panel, chosen by device type in the same way as DisplayName.
		/// </summary>
		public String SDMessagePanelName
		{
			get
			{
				if (targetDevice is DevicePT330)
					return Resources.SD_Message330;
				
				return Resources.SD_Message;
			}
		}
		#endregion
		
        /// <summary>
        /// Pack URI of the tab icon inside the WELVINIA.App assembly.
        /// </summary>
        public override string Icon
        {
            get
            {
                return "/WELVINIA.App;component/Images/TabControl/icon_sd.png";
            }
        }

        /// <summary>
        /// library folder
        /// </summary>
        LibraryFolderViewModel libraryFolder;
        public LibraryFolderViewModel LibraryFolder
        {
            get { return libraryFolder; }
            set { SetProperty(ref libraryFolder, value, "LibraryFolder"); }
        }

        // grid sd message folder
        SDMessageGridViewModel sdFolder;

        public SDMessageGridViewModel SDFolder
        {
            get { return sdFolder; }
            set { SetProperty(ref sdFolder, value, "SDFolder"); }
        }

        /// <summary>
        /// Built on first read and cached in the base field commands; the order of the Add calls is
        /// the order of the entries.
        /// </summary>
        public override ObservableCollection<CommandViewModel> Commands
        {
            get
            {
                if (commands == null)
                {
                    commands = new ObservableCollection<CommandViewModel>();
                    commands.Add(new CommandViewModel(Resources.Property, PropertyCommand));
                    commands.Add(new CommandViewModel(Resources.Export, ExportCommand));
                    commands.Add(new CommandViewModel(Resources.Clear, ClearCommand));
                    commands.Add(new CommandViewModel(Resources.Trim, TrimCommand));
                    commands.Add(new CommandViewModel(Resources.Delete, DeleteCommand));
                    commands.Add(new CommandViewModel(Resources.Rename, RenameCommand));
                    commands.Add(new CommandViewModel(Resources.Play, PlayAudioFileCommand));
                }
                return commands;
            }
        }

        /// <summary>
        /// Context menu entries, built once and cached like Commands; Select All comes first here,
        /// unlike in Commands.
        /// </summary>
        public override ObservableCollection<CommandViewModel> CommandContextMenus
        {
            get
            {
                if (commandContextMenus == null)
                {
                    commandContextMenus = new ObservableCollection<CommandViewModel>();
                    commandContextMenus.Add(new CommandViewModel(Resources.SelectAll, SelectAllCommand));
                    commandContextMenus.Add(new CommandViewModel(Resources.Play, PlayAudioFileCommand));
                    commandContextMenus.Add(new CommandViewModel(Resources.Rename, RenameCommand));
                    commandContextMenus.Add(new CommandViewModel(Resources.Delete, DeleteCommand));
                    commandContextMenus.Add(new CommandViewModel(Resources.Trim, TrimCommand));
                    commandContextMenus.Add(new CommandViewModel(Resources.Property, PropertyCommand));
                    commandContextMenus.Add(new CommandViewModel(Resources.Clear, ClearCommand));
                    commandContextMenus.Add(new CommandViewModel(Resources.Export, ExportCommand));                    
                }
                return commandContextMenus;
            }
        }

        #region action

        /// <summary>
        /// Only selected slots that have a TargetSource, meaning a source file is registered to
        /// them, count. Two or more get a Yes to all dialog, exactly one gets a plain Yes/No, and
        /// none does nothing. Focus goes back to the grid afterwards.
        /// </summary>
        protected override void OnClearFiles()
        {
            if (SDFolder.TestSelected != null)
            {
                List<WELVINIAAudioFile> list = new List<WELVINIAAudioFile>();
                foreach (WELVINIAAudioFile item in SDFolder.TestSelected)
                {
                    if (((DMRSDMessage)item).TargetSource != null)
                    {
                        list.Add(item);
                    }
                }
                if (list.Count > 1)
                {
                    ClearMultiSDMessage(list, false);
                    Messenger.Default.Send<int>(0, "GridSdMessageFocus");
                }
                else if (list.Count == 1)
                {
                    ClearMultiSDMessage(list, true);
                    Messenger.Default.Send<int>(0, "GridSdMessageFocus");
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Prompts once per head item and recurses on the rest. Yes clears the head, No skips it,
        /// Yes to all clears everything left, and any other answer stops. Example: three items
        /// answered Yes, No, Yes to all clear the first and third.
        /// </summary>
        private void ClearMultiSDMessage(List<WELVINIAAudioFile> list, bool isSingle)
        {
            if (list.Count <= 0)
                return;
            string message = "";
            // The warning names the slot ID twice when any playlist item refers to this slot's
            // IDInNo, and once otherwise.
            bool isSaveInPlayList = Setting.audiosetting.PlayLists.Any(p => p.Items.Any(g => g.SDMessage.IDInNo == list[0].IDInNo));
            if (isSaveInPlayList)
            {
                message = String.Format(Resources.ConfirmWhenClearRegisteredSDMessage, ((DMRSDMessage)list[0]).ID, ((DMRSDMessage)list[0]).ID);
            }
            else
            {
                message = String.Format(Resources.ConfirmClearSDMessage, ((DMRSDMessage)list[0]).ID);
            }
            WELVINIAMessageBoxResult response;
            // isSingle picks a Yes/No box, which has no Yes to all button, so for a single slot
            // only the Yes and No branches can run.
            if (isSingle == false)
            {
                response = CustomMessageBox.ShowDialogYesToAll(message, Resources.TitleMsgWarning, Resources.ButtonYesToAllClear, MessageBoxImage.Warning);
            }
            else
            {
                response = CustomMessageBox.ShowDialog(message, Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning);
            }

            if (response == WELVINIAMessageBoxResult.YesToAll)
            {
                foreach (WELVINIAAudioFile item in list)
                {
                    ClearSDMessage(item);
                }
                // The items in list are the old slot objects, whose TargetSource is still set,
                // because ClearSDMessage replaces slots rather than changing them; this lets their
                // library files be released again.
                UpdateLibraryFolder(list);
            }
            else if (response == WELVINIAMessageBoxResult.Yes)
            {
                // The head is cleared and removed before recursing, so each call sees one item
                // fewer and the recursion ends once the list is empty.
                WELVINIAAudioFile item = list[0];
                ClearSDMessage(item);
                list.Remove(item);
                ClearMultiSDMessage(list, isSingle);
            }
            else if (response == WELVINIAMessageBoxResult.No)
            {
                list.Remove(list[0]);
                ClearMultiSDMessage(list, isSingle);
            }
        }

        /// <summary>
        /// Releases the slot's source file in the library (Valid, NotLoad) and replaces the slot at
        /// the same index in both Setting.audiosetting.SDMessages and SDFolder.Files, so the two
        /// lists must keep the same order.
        /// </summary>
        private void ClearSDMessage(WELVINIAAudioFile item)
        {
            // The slot is found by reference in the grid, and that index is also used for the
            // settings list.
            int index = SDFolder.Files.IndexOf(item);
            if (((DMRSDMessage)item).TargetSource != null)
            {
                // The library file is matched to the slot's source by Name only.
                WELVINIAAudioFile itemlibrary = LibraryFolder.Files.FirstOrDefault(f => f.Name == ((DMRSDMessage)item).TargetSource.Name);
                if (itemlibrary != null)
                {
                    itemlibrary.IsFileValid = ValidationWavAudioFile.StatusFile.Valid;
                    itemlibrary.StatusAudioFile = StatusAudioFile.NotLoad;
                }
            }
        	// For a DevicePT330 the method returns right after replacing the slot, so the playlist
        	// loop below runs only for other devices.
        	if (targetDevice is DevicePT330) {

				// Slot numbers are one-based: index 0 becomes slot 1. The settings list and the
				// grid each get their own new object.
				Setting.audiosetting.SDMessages[index] = new WELVINIASimpleSDMessage(index + 1);
				SDFolder.Files[index] = new WELVINIASimpleSDMessage(index + 1);
				return;
        	} else {
				// The default name is a fixed prefix plus the slot number padded to three digits;
				// index 6 gives "007".
				Setting.audiosetting.SDMessages[index] = new DMRSDMessage(index + 1) { Name = "SDﾒｯｾｰｼﾞ" + (index + 1).ToString("000") };
				SDFolder.Files[index] = new DMRSDMessage(index + 1) { Name = "SDﾒｯｾｰｼﾞ" + (index + 1).ToString("000") };
        	}
			
       		// Every playlist item that refers to the slot is emptied, so a playlist no longer
       		// plays the source that was just cleared.
       		for (int i = 0; i < Setting.audiosetting.PlayLists.Count; i++)
            {
                {
                    foreach (var mes in Setting.audiosetting.PlayLists[i].Items)
                    {
                        // The comparison uses IDInNo of the new object just placed at this index,
                        // not of the cleared one.
                        if (mes.SDMessage.IDInNo == Setting.audiosetting.SDMessages[index].IDInNo)
                        {
                            mes.SDMessage.TargetSource = null;
                            mes.SDMessage.Duration = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes library WAV files only. With no multi-selection it asks about the file at
        /// SelectedIndexItem. Otherwise Loaded files are left out first, and two or more remaining
        /// files go through the Yes to all flow.
        /// </summary>
        protected override void OnDeleteItem(object param)
        {
            if (LibraryFolder.SelectedFile != null)
            {
                // TestSelected is empty when the user picked a single row, so SelectedIndexItem is
                // used as the only candidate.
                if (LibraryFolder.TestSelected.Count == 0 && LibraryFolder.SelectedIndexItem >= 0)
                {
                    string message = String.Format(Resources.ConfirmDeleteWavFile, LibraryFolder.Files[LibraryFolder.SelectedIndexItem].Name);
                    WELVINIAMessageBoxResult response = CustomMessageBox.ShowDialog(message, Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (response == WELVINIAMessageBoxResult.Yes)
                        DeleteFileAudio(LibraryFolder.Files[LibraryFolder.SelectedIndexItem]);
                }
                else
                {
                    // Loaded files are in use by a slot and are never offered for deletion.
                    List<WELVINIAAudioFile> list = new List<WELVINIAAudioFile>();
                    foreach (WELVINIAAudioFile item in LibraryFolder.TestSelected)
                    {
                        if (item.StatusAudioFile != StatusAudioFile.Loaded)
                        {
                            list.Add(item);
                        }
                    }
                    if (list.Count > 1)
                    {
                        DeleteMultiFile(list);
                    }
                    else
                    {
                        string message = String.Format(Resources.ConfirmDeleteWavFile, list[0].Name);
                        WELVINIAMessageBoxResult response = CustomMessageBox.ShowDialog(message, Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (response == WELVINIAMessageBoxResult.Yes)
                        {
                            DeleteFileAudio(list[0]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same recursive prompt as ClearMultiSDMessage: Yes deletes the head and recurses, No
        /// skips it, Yes to all deletes all remaining files, and any other answer stops.
        /// </summary>
        private void DeleteMultiFile(List<WELVINIAAudioFile> list)
        {
            if (list.Count <= 0)
                return;
            string message = list.Count > 1 ? String.Format(Resources.ConfirmDeleteWavFile, list[0].Name) : String.Format(Resources.ConfirmDeleteWavFile, list[0].Name);
            // The message names only the head file, since each prompt is about one file.
            WELVINIAMessageBoxResult response = CustomMessageBox.ShowDialogYesToAll(message, Resources.TitleMsgWarning, Resources.ButtonYesToAllDelete, MessageBoxImage.Warning);
            if (response == WELVINIAMessageBoxResult.YesToAll)
            {
                foreach (WELVINIAAudioFile item in list)
                {
                    DeleteFileAudio(item);
                }
            }
            else if (response == WELVINIAMessageBoxResult.Yes)
            {
                WELVINIAAudioFile item = list[0];
                DeleteFileAudio(item);
                list.Remove(item);
                DeleteMultiFile(list);
            }
            else if (response == WELVINIAMessageBoxResult.No)
            {
                list.Remove(list[0]);
                DeleteMultiFile(list);
            }
        }

        /// <summary>
        /// Deletes a file only when it is not loaded into any slot; other files are passed over
        /// without a message.
        /// </summary>
        private void DeleteFileAudio(WELVINIAAudioFile item)
        {
            // On NotLoad the file is removed from disk and then from this list, father's
            // LibraryFiles, the registration tab's list and its folder children.
            if (item.StatusAudioFile == StatusAudioFile.NotLoad)
            {
                FileHandler.DeleteFile(item.Path);
                LibraryFolder.Files.Remove(item);
				father.AudioSetting.LibraryFiles.Remove(item);
                ((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Remove(item);
                ((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).Setting.LibraryFolder.Children.Remove(item);
            }
        }
        
        /// <summary>
        /// Marks each cleared slot's source library entry as valid and not loaded, matched by
        /// source Name, so it can be dragged into the grid again; CanDoActionAdd requires Valid.
        /// </summary>
        private void UpdateLibraryFolder(List<WELVINIAAudioFile> list)
        {
            if (LibraryFolder != null)
            {
                foreach (WELVINIAAudioFile item in list)
                {
                    if (((DMRSDMessage)item).TargetSource != null)
                    {
                        WELVINIAAudioFile itemlibrary = LibraryFolder.Files.FirstOrDefault(f => f.Name == ((DMRSDMessage)item).TargetSource.Name);
                        if (itemlibrary != null)
                        {
                            itemlibrary.IsFileValid = ValidationWavAudioFile.StatusFile.Valid;
                            itemlibrary.StatusAudioFile = StatusAudioFile.NotLoad;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Renames the selected library file through a modal dialog, then rebuilds Files and
        /// refocuses that row.
        /// </summary>
        protected override void OnRenameItem()
        {
            ReNameDialogView renamedialog = new ReNameDialogView();
            int index = LibraryFolder.SelectedIndexItem;
            if (index >= 0)
            {
                WELVINIAAudioFile temp = LibraryFolder.Files[index];
                ProcessRename(renamedialog, temp);
                LibraryFolder.Files = new SortableObservableCollection<WELVINIAAudioFile>(LibraryFolder.Files);
                Messenger.Default.Send<int>(index, "GridLibraryFocus");
            }
            // When a grid slot is also selected, focus returns to that slot and -1 tells the
            // library grid to drop its focus.
            if (SDFolder.SelectedFile != null)
            {
                Messenger.Default.Send<string>("focus_sdmessage/" + SDFolder.SelectedIndexItem, "DoFocus");
                Messenger.Default.Send<int>(-1, "GridLibraryFocus");
            }
        }

        /// <summary>
        /// The dialog's Close event carries the new name; all checks and the file move run inside
        /// that handler, before the dialog is closed.
        /// </summary>
        private void ProcessRename(ReNameDialogView renamedialog, WELVINIAAudioFile audioFile)
        {
            ReNameDialogViewModel viewModel = new ReNameDialogViewModel(audioFile, Mode.Remane);
            // A name equal to the current one skips every step and only closes the dialog.
            viewModel.Close += delegate(string name)
            {
                if (audioFile.Name != name)
                {
                    bool isRename = true;
                    // The new path keeps the original directory and adds the new name after "//".
                    string executableFile = Path.GetDirectoryName(audioFile.Path) + "//" + name;
                    // A library entry that already uses the new name and is Loaded by a slot
                    // blocks the rename with an error, and the dialog stays open.
                    if (LibraryFolder.SelectedIndexItem >= 0 && LibraryFolder.Files[LibraryFolder.SelectedIndexItem] != null)
                    {
                        WELVINIAAudioFile oldfile = LibraryFolder.Files.FirstOrDefault(p => p.Name == name);
                        if (oldfile != null && oldfile.StatusAudioFile == StatusAudioFile.Loaded)
                        {
                            CustomMessageBox.ShowDialogError(Resources.ErrorCodeInvalidFileName);
                            return;
                        }
                    }
                    // A target that differs only in case, such as "a.wav" to "A.wav", does not ask
                    // to overwrite and goes straight to the move.
                    if (File.Exists(executableFile) && !string.Equals(audioFile.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        WELVINIAMessageBoxResult rt = CustomMessageBox.ShowDialog(Resources.ConfirmAudioAlreadyRegsitered, Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning);
                        if (rt == WELVINIAMessageBoxResult.Yes)
                        {
                            File.Delete(executableFile);
                            // On an accepted overwrite the existing file is deleted first; its
                            // entries leave the two library lists only when TestSelected has
                            // items.
                            if (LibraryFolder.TestSelected.Count > 0)
                            {
                                List<WELVINIAAudioFile> removeList = LibraryFolder.Files.Where(p => p.Name == name).ToList();
                                removeList.ForEach(p => LibraryFolder.Files.Remove(p));
                                WELVINIAAudioFile item = ((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Where(p => p.Name == name).FirstOrDefault();
                                if (item != null)
                                {
                                    ((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Remove(item);
                                }
                            }
                        }
                        else
                        {
                            isRename = false;
                        }
                    }
                    // isRename is false only when the user refused the overwrite; otherwise the
                    // file is moved and the entry's Name and Path updated.
                    if (isRename)
                    {
                        File.Move(audioFile.Path, executableFile);
                        audioFile.Name = name;
                        audioFile.Path = Path.GetDirectoryName(audioFile.Path) + "//" + name;
                    }

                }
                // Reached in every path except the blocked Loaded case, which returns earlier.
                renamedialog.Close();
            };
            renamedialog.DataContext = viewModel;
            renamedialog.ShowDialog();
        }

        /// <summary>
        /// A library selection wins over a grid selection; either way a one-item list is played in
        /// a modal player window, which closes itself through CloseScreen.
        /// </summary>
        protected override void ExecutePlayAudioFile()
        {
            try
            {
                // The index check guards against -1 before the list is indexed.
                if (LibraryFolder.SelectedIndexItem >= 0 && LibraryFolder.Files[LibraryFolder.SelectedIndexItem] != null)
                {
                    List<WELVINIAAudioFile> audioFile = new List<WELVINIAAudioFile>();
                    audioFile.Add(LibraryFolder.Files[LibraryFolder.SelectedIndexItem]);
                    PlayBackPlayList playAudioView = new PlayBackPlayList();
                    PlayAudioFileViewModel playAudioViewModel = new PlayAudioFileViewModel(audioFile);
                    playAudioViewModel.CloseScreen += () => { playAudioView.Close(); playAudioView = null; };
                    playAudioView.DataContext = playAudioViewModel;
                    playAudioView.ShowDialog();
                }
                else if (SDFolder.SelectedFile != null)
                {
                    // The selected slot is cast to DMRSDMessage, and the one-item list given to
                    // the player holds that slot.
                    List<WELVINIAAudioFile> audioFile = new List<WELVINIAAudioFile>();
                    List<WELVINIAAudioFile> audioFile2 = new List<WELVINIAAudioFile>();
                    audioFile.Add(SDFolder.SelectedFile);
                    ObservableCollection<DMRSDMessage> list = new ObservableCollection<DMRSDMessage>(audioFile.Cast<DMRSDMessage>());
                    foreach (var item in list)
                    {
                        audioFile2.Add(item);
                    }
                    PlayBackPlayList playAudioView = new PlayBackPlayList();
                    PlayAudioFileViewModel playAudioViewModel = new PlayAudioFileViewModel(audioFile);
                    playAudioViewModel.CloseScreen += () => { playAudioView.Close(); playAudioView = null; };
                    playAudioView.DataContext = playAudioViewModel;
                    playAudioView.ShowDialog();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Enabled whenever either list has a selected item.
        /// </summary>
        protected override bool CanDoAction()
        {
            if ((LibraryFolder != null && LibraryFolder.SelectedFile != null) || (SDFolder != null && SDFolder.SelectedFile != null)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects the selected library files that are not Loaded into Data. The Data setter hands
        /// them to the grid, and CountRecordDrop shows how many there are, or null when none
        /// qualify.
        /// </summary>
        protected override void OnAddToGrid(object param)
        {
            try
            {
                // A new Data collection replaces any earlier one, so each call starts from an
                // empty set.
                Data = new SortableObservableCollection<WELVINIAAudioFile>();
                foreach (var f in LibraryFolder.TestSelected)
                {
                    if ((((WELVINIAAudioFile)f)).StatusAudioFile != StatusAudioFile.Loaded)
                    {
                        Data.Add((WELVINIAAudioFile)f);
                    }
                }
                // Puts the pointer back to the arrow cursor.
                Mouse.OverrideCursor = Cursors.Arrow;
                if (Data.Count > 0)
                {
                    CountRecordDrop = Data.Count.ToString();
                }
                else
                {
                    CountRecordDrop = null;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Raised by the grid with the file that left a slot; the library entry with the same Name
        /// becomes NotLoad so it can be used again. A null file or an empty library is ignored.
        /// </summary>
        void SDFolder_UpdateLibrary(WELVINIAAudioFile obj)
        {
            if (obj != null)
            {
                if (LibraryFolder != null)
                {
                    WELVINIAAudioFile item = LibraryFolder.Files.FirstOrDefault(p => p.Name == obj.Name);
                    if (item != null)
                    {
                        item.StatusAudioFile = StatusAudioFile.NotLoad;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the trimming dialog on the selected library file; nothing happens when no row is
        /// selected.
        /// </summary>
        protected override void ExecuteTrimAudioFile() {
			int index = LibraryFolder.SelectedIndexItem;
            if (index >= 0)
            {
                WELVINIAAudioFile temp = LibraryFolder.Files[index];
                AudioTrimmingFile view = new AudioTrimmingFile();
                AudioTrimmingFileViewModel viewModel = new AudioTrimmingFileViewModel(temp.Path);
                // Runs when the trim writes a file named outputName next to the selected file.
                viewModel.TrimFileHandler += (outputName) =>
                {
                    // Any entry with the same name is removed before the new one is added, in this
                    // list, father's LibraryFiles and the registration tab's list and folder, so
                    // an overwritten output is never listed twice.
                    WELVINIAAudioFile audioFile = CreateFileAudio(Path.GetDirectoryName(LibraryFolder.SelectedFile.Path) + "\\" + outputName);
					LibraryFolder.Files.Where(p => p.Name == outputName).ToList().ForEach(p => LibraryFolder.Files.Remove(p));
					LibraryFolder.Files.Add(audioFile);
					father.AudioSetting.LibraryFiles.Where(p => p.Name == outputName).ToList().ForEach(p => father.AudioSetting.LibraryFiles.Remove(p));
					father.AudioSetting.LibraryFiles.Add(audioFile);
					((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Where(p => p.Name == outputName).ToList().ForEach(p => ((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Remove(p));
					((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Add(audioFile);
					((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Folder.Children.Where(p => p.Name == outputName).ToList().ForEach(p => ((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Folder.Children.Remove(p));
					((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Folder.Children.Add(audioFile);
					
					LibraryFolder.Files = new SortableObservableCollection<WELVINIAAudioFile>(LibraryFolder.Files);
				};
                view.DataContext = viewModel;
                view.ShowDialog();
            }
        }

        /// <summary>
        /// Reads the file through AudioFileFactory, treats it as a WAVFile, and copies its duration
        /// in milliseconds, size, format fields and validity into a new library entry.
        /// </summary>
        private WELVINIAAudioFile CreateFileAudio(string path)
        {
            AudioFile temp = AudioFileFactory.CreateAudioFile(path);
            WELVINIAAudioFile returnValue = new WELVINIAAudioFile();
            returnValue.Name = Path.GetFileName(path);
            returnValue.Path = path;
            returnValue.Duration = temp.Duration.TotalMilliseconds;
            returnValue.Size = temp.Size;
            returnValue.SampleRate = ((WAVFile)temp).WaveFmtChunk.SampleRate;
            returnValue.BitRate = ((WAVFile)temp).WaveFmtChunk.BitRate;
            returnValue.Channel = ((WAVFile)temp).WaveFmtChunk.Channels;
            returnValue.IsFileValid = ValidationWavAudioFile.CheckValidFormat((WAVFile)temp);
            // The reader is disposed before returning, so the new entry keeps only copied values.
            temp.Dispose();
            return returnValue;
        }

        /// <summary>
        /// Shows the property dialog for the library selection, or else for the source file of the
        /// selected slot. Any exception, including the one thrown on purpose below, shows the
        /// invalid-format error instead.
        /// </summary>
        protected override void OnPropertyFile()
        {
            try
            {
                if (LibraryFolder.SelectedIndexItem >= 0 && LibraryFolder.Files[LibraryFolder.SelectedIndexItem] != null)
                {
                    // An entry whose Duration and Size are both 0 is treated as unreadable, and
                    // throwing sends it to the error message.
                    if (LibraryFolder.Files[LibraryFolder.SelectedIndexItem].Duration == 0 && LibraryFolder.Files[LibraryFolder.SelectedIndexItem].Size == 0)
                        throw new Exception();
                    new AudioPropertyFile()
                    {
                        DataContext = new AudioPropertyViewModel(LibraryFolder.Files[LibraryFolder.SelectedIndexItem].Path, LibraryFolder.Files[LibraryFolder.SelectedIndexItem].StatusAudioFile)
                    }.ShowDialog();
                }
                else if (SDFolder.SelectedFile != null)
                {

                    new AudioPropertyFile()
                    {
                        // A slot's source is always shown with status NotLoad.
                        DataContext = new AudioPropertyViewModel(((DMRSDMessage)SDFolder.SelectedFile).TargetSource.Path, StatusAudioFile.NotLoad)
                    }.ShowDialog();
                }

            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.ErrorCodeInvalidFormatNew);
            }

        }

        #endregion

        #region CanDoAction

        /// <summary>
        /// Enabled only for a selected library file whose format is Valid.
        /// </summary>
        protected override bool CanDoActionAdd()
        {
            if (LibraryFolder != null && LibraryFolder.SelectedFile != null)
            {
                if (LibraryFolder.SelectedFile.IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Enabled when any selected slot has a non-empty FileName, meaning a file is registered to
        /// it.
        /// </summary>
        protected override bool CanDoActionClear()
        {
            var selected = SDFolder.TestSelected;
            List<WELVINIAAudioFile> list = new List<WELVINIAAudioFile>();
            foreach (WELVINIAAudioFile item in selected)
            {
                list.Add(item);
            }
            if (SDFolder != null && SDFolder.TestSelected != null)
            {
                if (list.Any(p => !string.IsNullOrEmpty(((DMRSDMessage)p).FileName)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Export works on exactly one slot: two or more selected disable it, and one is enabled
        /// only when it is Registered and has a FileName.
        /// </summary>
        protected override bool CanDoActionExport()
        {
            var selected = SDFolder.TestSelected;
            List<WELVINIAAudioFile> list = new List<WELVINIAAudioFile>();
            foreach (WELVINIAAudioFile item in selected)
            {
                list.Add(item);
            }
            // A count of 0 disables it before the single-selection checks run.
            if (SDFolder != null && SDFolder.TestSelected.Count > 0)
            {
                if (SDFolder != null && SDFolder.TestSelected.Count > 1)
                {
                    return false;
                }
                else if (SDFolder != null && SDFolder.TestSelected != null && SDFolder.SelectedFile != null && SDFolder.SelectedFile.StatusAudioFile == StatusAudioFile.Registered)
                {
                    if (list.Any(p => !string.IsNullOrEmpty(((DMRSDMessage)p).FileName)))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Play is limited to one item: a multi-selection in either list disables it. A valid
        /// library file or a slot with Duration above 0 enables it.
        /// </summary>
        protected override bool CanDoActionPlay()
        {
            if (LibraryFolder != null && LibraryFolder.TestSelected.Count > 1)
            {
                return false;
            }
            if (SDFolder != null && SDFolder.TestSelected.Count > 1)
            {
                return false;
            }
            if (LibraryFolder != null && LibraryFolder.SelectedFile != null)
            {
                if (LibraryFolder.SelectedFile.IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
                    return true;
            }
            if (SDFolder != null && SDFolder.SelectedFile != null)
            {
                if (((DMRSDMessage)SDFolder.SelectedFile).Duration > 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Renaming needs one valid library file that no slot uses (NotLoad), matching what
        /// ProcessRename refuses.
        /// </summary>
        protected override bool CanDoActionRename()
        {
            if (LibraryFolder.TestSelected.Count > 1)
            {
                return false;
            }
            if (LibraryFolder != null && LibraryFolder.SelectedFile != null)
            {
                if (LibraryFolder.SelectedFile.IsFileValid == ValidationWavAudioFile.StatusFile.Valid && LibraryFolder.SelectedFile.StatusAudioFile == StatusAudioFile.NotLoad)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The candidates are the multi-selection if there is one, else the single selected file.
        /// The action is enabled when any candidate is NotLoad, the only status DeleteFileAudio
        /// acts on.
        /// </summary>
        protected override bool CanDoActionDelete()
        {
            var selected = LibraryFolder.TestSelected;
            List<WELVINIAAudioFile> list = new List<WELVINIAAudioFile>();
            if (selected.Count > 0)
            {
                foreach (WELVINIAAudioFile item in selected)
                {
                    list.Add(item);
                }
            }
            else if (LibraryFolder.SelectedFile != null)
            {
                list.Add(LibraryFolder.SelectedFile);
            }
            if (LibraryFolder != null && LibraryFolder.SelectedFile != null)
            {
                if (list.Any(p => p.StatusAudioFile == StatusAudioFile.NotLoad))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Enabled for one selected slot whose source file still exists on disk, or for any single
        /// library selection.
        /// </summary>
        protected override bool CanDoActionProperty()
        {
            if (LibraryFolder.TestSelected.Count > 1)
            {
                return false;
            }
            if (SDFolder != null && SDFolder.TestSelected.Count > 1)
            {
                return false;
            }
            if (SDFolder != null && SDFolder.SelectedFile != null && ((DMRSDMessage)SDFolder.SelectedFile).TargetSource != null)
            {
                if (File.Exists(((DMRSDMessage)SDFolder.SelectedFile).TargetSource.Path))
                {
                    return true;
                }
            }
            if (LibraryFolder != null && LibraryFolder.SelectedFile != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Trimming needs one valid library file; a grid selection alone never enables it.
        /// </summary>
        protected override bool CanDoActionTrim()
        {
            if (LibraryFolder.TestSelected.Count > 1)
            {
                return false;
            }
            if (SDFolder != null && SDFolder.TestSelected.Count > 1)
            {
                return false;
            }
            if (LibraryFolder != null && LibraryFolder.SelectedFile != null)
            {
                if (LibraryFolder.SelectedFile.IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
                    return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Runs on the export worker thread and writes path\name from the slot's source. Dialogs
        /// and collection changes go through Dispatcher.Invoke, which blocks until the UI thread is
        /// done. It returns false when the user refuses to overwrite.
        /// </summary>
        private bool Export(string path, string name, DMRSDMessage sdMessage)
        {
            try
            {
                bool canProcess = true;
                String fullPath = path + "\\" + name;
                // An existing target asks for confirmation; on Yes every entry with that name
                // leaves the library lists before the new one is added.
                if (File.Exists(fullPath))
                {
                    // Invoke is synchronous, so canProcess is already final when it is tested
                    // below.
                    Application.Current.Dispatcher.Invoke(() =>
                        {
                            WELVINIAMessageBoxResult response = CustomMessageBox.ShowDialog(Resources.ConfirmAudioAlreadyRegsitered, Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning);
                            if (response != WELVINIAMessageBoxResult.Yes)
                            {
                                canProcess = false;
                                return;
                            }
                            List<WELVINIAAudioFile> removeList = LibraryFolder.Files.Where(p => p.Name == name).ToList();
                            removeList.ForEach(p => LibraryFolder.Files.Remove(p));
                            father.AudioSetting.LibraryFiles.Where(p => p.Name == name).ToList().ForEach(p => father.AudioSetting.LibraryFiles.Remove(p));
                            father.AudioSetting.LibraryFolder.Children.Where(p => p.Name == name).ToList().ForEach(p => father.AudioSetting.LibraryFolder.Children.Remove(p));
                            ((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Where(p => p.Name == name).ToList().ForEach(p => ((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Remove(p));
                        }
                    );
                }
                // The worker reaches the write only after the overwrite question is answered.
                if (canProcess)
                {
                    // currentFileCopy is recorded before the write so a cancel during the write
                    // can delete the unfinished target.
                    currentFileCopy = fullPath;
                    FileHandler.RenameFile(sdMessage.TargetSource.Path, path, name);
                    WAVFile tempAudioFile = new WAVFile(fullPath);
                    WELVINIAAudioFile nw = new WELVINIAAudioFile()
                    {
                        Name = name,
                        Path = tempAudioFile.Path,
                        Duration = tempAudioFile.Duration.TotalMilliseconds,
                        IsFileValid = ValidationWavAudioFile.CheckValidFormat(tempAudioFile),
                        Size = tempAudioFile.Size
                    };

                    // The new entry joins the four lists on the UI thread, and the WAV reader is
                    // disposed there after use.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            LibraryFolder.Files.Add(nw);
                            father.AudioSetting.LibraryFiles.Add(nw);
							father.AudioSetting.LibraryFolder.Children.Add(nw);
							((LibraryRegistrationWorkspaceViewModel)father.Workspaces[0]).LibraryFolder.Files.Add(nw);
							
							tempAudioFile.Dispose();
						})
					);
					
                	// Emptied only after the lists are updated, so a cancel after this point
                	// leaves the exported file in place.
                	currentFileCopy = "";
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Exports the selected slot's source into the default library folder under a name from the
        /// rename dialog in Export mode. Nothing happens when the slot has no TargetSource.
        /// </summary>
        protected override void OnExportSetting()
        {
            try
            {
                ReNameDialogView renamedialog = new ReNameDialogView();
                // The target folder comes from FolderFactory, not from father's settings.
                WELVINIAFolder folder = FolderFactory.GetDefaultLibraryFolder();
                String path = folder.Path;
                int index = SDFolder.SelectedIndexItem;
                DMRSDMessage sdMessageSelected = (DMRSDMessage)SDFolder.SelectedFile;
                // Without a registered source there is nothing to copy, so no dialog opens.
                if (sdMessageSelected.TargetSource != null)
                {
                    ReNameDialogViewModel viewModel = new ReNameDialogViewModel(sdMessageSelected, path, Mode.Export);
                    // The rename dialog closes first, then the worker starts and the progress
                    // dialog blocks until the worker or the cancel handler closes it.
                    viewModel.Close += delegate(string name)
                    {
                        renamedialog.Close();
                        Exception returnException = null;
                        showprogress = new ShowProgress();
                        showprogress.Title = Resources.TitleProgressScreenExport;
                        showprogress.Content = Resources.ContentProgressScreenExport;
                        showprogress.CancelHandler += new Action(showprogress_CancelHandler);
                        // Export runs here; each outcome closes the progress dialog on the UI
                        // thread, and a successful one also rebuilds Files so the new entry
                        // appears.
                        newthread = new Thread(() =>
                        {
                            try
                            {
                                if (Export(path, name, sdMessageSelected))
                                {
                                    Application.Current.Dispatcher.Invoke(() => 
                                        {
                                            if (showprogress != null)
                                            {
                                                showprogress.Close();
                                            }
                                            LibraryFolder.Files = new SortableObservableCollection<WELVINIAAudioFile>(LibraryFolder.Files);
											newthread.DisableComObjectEagerCleanup();
                                               
                                        });
                                }
                                else
                                {
                                    Application.Current.Dispatcher.Invoke(() => 
                                        {
                                            if (showprogress != null)
                                            {
                                                showprogress.Close();
                                            }
                                        });
                                    newthread.DisableComObjectEagerCleanup();
                                }
                            }
                            catch (Exception e)
                            {
                                // The exception is stored before the close is queued, so it is set
                                // by the time ShowDialog returns on the UI thread.
                                returnException = e;
                                // BeginInvoke queues the close without making the failing worker
                                // wait for the UI thread.
                                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        if (showprogress != null)
                                        {
                                            showprogress.Close();
                                        }
                                    }));
                            }


                        });

                        // The worker gets a single-threaded apartment before Start, which is the
                        // only time the state can be set.
                        newthread.SetApartmentState(ApartmentState.STA);
                        newthread.Start();

                        // ShowDialog blocks the UI handler here while the worker runs, and the
                        // dispatcher keeps serving the worker's Invoke calls.
                        if (showprogress != null)
                        {
                            showprogress.ShowDialog();
                        }
                        // A failure inside the worker is rethrown on the UI thread after the
                        // progress dialog closes.
                        if (returnException != null)
                        {
                            throw returnException;
                        }
                    };
                    renamedialog.DataContext = viewModel;
                    renamedialog.ShowDialog();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels a running export: it closes the progress dialog, aborts and joins the worker,
        /// then deletes the target named by currentFileCopy if it is still set and the file exists.
        /// </summary>
        void showprogress_CancelHandler()
        {
            if(newthread != null)
            {
                Application.Current.Dispatcher.Invoke(() => 
                     {
                          if (showprogress != null)
                          {
                              showprogress.Close();
                          }
                     });
                // Join waits until the aborted worker has stopped, so it no longer writes the file
                // before the delete below.
                newthread.Abort();
                newthread.Join();
                newthread.DisableComObjectEagerCleanup();
                // A short pause before the partial target is deleted.
                Thread.Sleep(100);
                if(!string.IsNullOrEmpty(currentFileCopy) && File.Exists(currentFileCopy))
                    File.Delete(currentFileCopy);
            }          
        }

        /// <summary>
        /// Selects all items in each list that currently has a selected item, both lists when both
        /// do, and tells the matching view through the "DoSelectAll" message.
        /// </summary>
        public override void OnSelectAllItem()
        {
            if (LibraryFolder.SelectedFile != null)
            {
                LibraryFolder.TestSelected = LibraryFolder.Files;
                Messenger.Default.Send<string>("focus/" + LibraryFolder.SelectedIndexItem, "DoSelectAll");
            }
            if (SDFolder.SelectedFile != null)
            {
                SDFolder.TestSelected = SDFolder.Files;
                Messenger.Default.Send<string>("focus_sdmessage/" + SDFolder.SelectedIndexItem, "DoSelectAll");
            }


        }

        /// <summary>
        /// Enabled when either list has at least one item.
        /// </summary>
        protected override bool CanDoActionSelectAll()
        {
            if (LibraryFolder != null && LibraryFolder.Files != null && LibraryFolder.Files.Count > 0)
            {
                return true;
            }
            else if (SDFolder != null && SDFolder.Files != null && SDFolder.Files.Count > 0)
            {
                return true;
            }
            return false;
        }

        #region properties current

        // dung cho drag and drop
        private Point positionMouseMove;
        /// <summary>
        /// Pointer position during a drag; setting it also raises a change for Position, which is
        /// derived from it.
        /// </summary>
        public Point PositionMouseMove
        {
            get
            {

                return positionMouseMove;
            }

            set
            {
                SetProperty(ref positionMouseMove, value, "PositionMouseMove");
                OnPropertyChanged("Position");
            }
        }
        /// <summary>
        /// A 10 by 20 rectangle whose top-left corner is at the pointer, for example (30, 40) gives
        /// X 30, Y 40.
        /// </summary>
        public Rect Position
        {
            get
            {
                Point p = PositionMouseMove;
                return new Rect(p.X, PositionMouseMove.Y, 10, 20);
            }
        }

        private SortableObservableCollection<WELVINIAAudioFile> data;
        /// <summary>
        /// Files waiting to be dropped onto the grid. The getter creates the collection on first
        /// use and sorts it by Name on every read.
        /// </summary>
        public SortableObservableCollection<WELVINIAAudioFile> Data
        {
            get
            {
                if (data == null)
                    data = new SortableObservableCollection<WELVINIAAudioFile>();
                // The sort runs on each get, so items added straight to the collection are in name
                // order the next time it is read.
                data.Sort(p => p.Name);
                return data;
            }

            // The new collection is also given to the grid through the backing field, and an empty
            // one resets CountRecordDrop to null.
            set
            {
                SetProperty(ref data, value, "Data");
                if (SDFolder != null)
                {
                    sdFolder.Data = value;
                }
                if (data != null && data.Count == 0)
                {
                    CountRecordDrop = null;
                }
            }
        }

        private String countRecordDrop;
        /// <summary>
        /// Number of files in Data as text, or null when there are none.
        /// </summary>
        public String CountRecordDrop
        {
            get
            {
                return countRecordDrop;
            }
            set
            {
                SetProperty(ref countRecordDrop, value, "CountRecordDrop");
            }
        }
        #endregion
    }
}
