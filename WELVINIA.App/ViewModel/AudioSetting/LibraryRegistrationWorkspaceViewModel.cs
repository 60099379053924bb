/*
 * Backs a tab in which the user browses disk folders in a tree, lists the audio files of the
 * chosen folder, and copies, deletes, renames, trims, plays or inspects them against a library
 * folder. Choosing a tree folder replaces FolderView. Files that are added or dropped go through
 * OnAddToGrid, which copies them on a worker thread while a modal progress window holds the UI
 * thread; LibraryFolder_Refresh then reconciles the grids with the disk. Library copies, trims and
 * deletions update several lists, each kept by file name: the grid's files, the audio setting's
 * file list, the folder children, and the library list of the workspace at Father.Workspaces[1].
 * The CanDoAction overrides enable commands from the selection in either grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using System.IO;
using System.ComponentModel;
using WELVINIA.Infrastructure;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Infrastructure.MVVM.Interactivity;
using WELVINIA.Infrastructure.MVVM;
using System.Threading;
using WELVINIA.App.View.AudioSetting;
using WELVINIA.App.View;
using WELVINIA.App.Model;
using WELVINIA.Framework.AudioLibrary;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Behavior;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM.Messaging;
using System.Windows.Controls;
using WELVINIA.Framework.AudioLibrary.Trimming;
using WELVINIA.Framework.AudioLibrary.Trimming.Data;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    /// <summary>
    /// The class keeps state across calls in fields. newThread and showWait belong to the copy in
    /// progress. currentFileCopy holds the destination of the file being copied, so a cancel can
    /// delete it. lists is a working list that the recursive delete and copy prompts reassign and
    /// shrink by one item per step. OnDeleteItem and OnAddToGrid pass that same field into those
    /// methods, so a removal inside them also changes the caller's list. isDeleted is reset before
    /// a multi-file library delete and set once a file there is removed.
    /// </summary>
    public class LibraryRegistrationWorkspaceViewModel : AudioSettingWorkspaceViewModel, IDisposable
    {
        // Thread coppy file audio
        private Thread newThread;

        // Window wait of coppy file audio
        private ShowProgress showWait;

        // status delete file audio
        private bool isDeleted;

        // List audio file
        List<WELVINIAAudioFile> lists = new List<WELVINIAAudioFile>();

        //path file current copy
        private string currentFileCopy = "";

        /// <summary>
        /// Tab title
        /// </summary>
        public override string DisplayName
        {
            // The getter always returns the localized tab title from resources. A value written
            // through the setter goes to the base, but this property never reads it back.
            get { return Framework.Resources.Properties.Resources.AudioSetting_Tab_LibraryRegistration; }
            set { base.DisplayName = value; }
        }

        /// <summary>
        /// Tab icon
        /// </summary>
        public override string Icon
        {
            get { return "/WELVINIA.App;component/Images/TabControl/icon_sound.png"; }
        }

        /// <summary>
        /// Constructor for som simple case. Ex: Design.cs
        /// </summary>
        public LibraryRegistrationWorkspaceViewModel()
        {
            // Design-time construction. The tree and the folder view start at the root folder, and
            // the library grid wraps the default library folder. Father and Setting are not
            // assigned here, yet the refresh, copy, delete and trim paths reach through them.
            WELVINIAFolder root = FolderService.BuildRootFolder();
            folder = new TreeViewFileExplorerViewModel(root);
            folder.FolderSelected += folder_FolderSelected;

            // This folder view gets Commands, whereas the constructor that takes a father gives it
            // CommandContextMenus.
            folderView = new LibraryRegistrationSelectedFolderInfoViewModel(root, Commands, false);
            WELVINIAFolder tmp = FolderFactory.GetDefaultLibraryFolder();
            LibraryFolder = new LibraryFolderViewModel(tmp, Commands, true);
            this.LibraryFolder.Refresh += LibraryFolder_Refresh;
            // Items dropped on the library grid go straight to OnAddToGrid, the same path the add
            // command takes.
            this.LibraryFolder.DropData += new Action<object>(LibraryFolder_DropData);
        }

        void LibraryFolder_DropData(object obj)
        {
            // obj is passed on unchanged. OnAddToGrid treats it as an IList and casts every
            // element to WELVINIAAudioFile, so a payload of any other shape ends in its generic
            // failure message.
            this.OnAddToGrid(obj);
        }

        /// <summary>
        /// Constructor
        /// with 1 param : the audio setting main view model
        /// </summary>
        /// <param name="father"></param> 
        public LibraryRegistrationWorkspaceViewModel(AudioSettingMainViewModel father)
        {
            this.Confirmation = new InteractionRequest<IConfirmation>();
            this.InteractionResultMessage = "";
            Father = father;
            // Setting is assigned the father's AudioSetting. CopyFile updates both
            // Setting.LibraryFiles and Father.AudioSetting.LibraryFiles. When those are one
            // collection, the second update finds the item just added, removes it and adds it
            // again, which still leaves one entry for the name.
            Setting = father.AudioSetting;

            //init data
            WELVINIAFolder root = FolderService.BuildRootFolder();

            folder = new TreeViewFileExplorerViewModel(root);
            folder.FolderSelected += folder_FolderSelected;

            // The folder view starts at the root, and its menu uses CommandContextMenus, which
            // adds Select All to the file commands.
            folderView = new LibraryRegistrationSelectedFolderInfoViewModel(root, CommandContextMenus, false);

            // The library grid is built from this workspace itself, with IsAllowDrag set to false.
            LibraryFolder = new LibraryFolderViewModel(this, CommandContextMenus, true) { IsAllowDrag = false }; 
            this.LibraryFolder.DropData += new Action<object>(LibraryFolder_DropData);
            // Refresh events from the library grid run LibraryFolder_Refresh, which rereads the
            // library folder from disk.
            this.LibraryFolder.Refresh += LibraryFolder_Refresh;
        }
        
        void LibraryFolder_Refresh(object sender, EventArgs e)
        {
            // With no library folder this does nothing. Otherwise it reconciles by Name, compared
            // case-sensitively with ==. Example: the grid holds a.wav and b.wav, and the disk
            // holds b.wav and c.wav. a.wav leaves the library grid and the message workspace list.
            // c.wav is added to the grid, Setting.LibraryFiles, the message workspace list and the
            // folder's Children.
            if (this.LibraryFolder.Folder != null)
            {
                // The disk listing is read once into this snapshot, and every stale check below
                // scans it linearly.
                ObservableCollection<WELVINIAAudioFile> files = new ObservableCollection<WELVINIAAudioFile>(this.LibraryFolder.Folder.Files());
                // ToList collects the stale entries first, because removing from Files while Where
                // is still enumerating it would throw.
                List<WELVINIAAudioFile> getDelFiles = LibraryFolder.Files.Where(p => !files.Any(g => g.Name == p.Name)).ToList();
                getDelFiles.ForEach(p => { LibraryFolder.Files.Remove(p); });

                // Workspaces[1] is cast to SDMessageRegistrationWorkSpaceViewModel here and in
                // every later sync step. The cast throws if that slot holds another workspace
                // type, so the father's workspace order is a precondition.
                List<WELVINIAAudioFile> messageGridItemsToRemove = ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.Where(p => !files.Any(g => g.Name == p.Name)).ToList();
                messageGridItemsToRemove.ForEach(p => { ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.Remove(p); });

                foreach (WELVINIAAudioFile item in files)
                {
                    // Only names missing from the grid are added to the four lists. A name already
                    // in the grid keeps its existing object.
                    if (LibraryFolder.Files.FirstOrDefault(p => p.Name == item.Name) == null)
                    {
                        LibraryFolder.Files.Add(item);
                        this.Setting.LibraryFiles.Add(item);
                        ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.Add(item);
                        this.LibraryFolder.Folder.Children.Add(item);
                    }
                }
                // Files is rebuilt as a new SortableObservableCollection from the current items
                // and assigned through the setter. Rename, copy and trim end with the same step.
                LibraryFolder.Files = new SortableObservableCollection<WELVINIAAudioFile>(LibraryFolder.Files);
            }
        }

        /// <summary>
        /// Father of this workspace, are used to control delete audio file.
        /// </summary>
        public AudioSettingMainViewModel Father { get; set; }

        TreeViewFileExplorerViewModel folder;
        /// <summary>
        /// folder
        /// </summary>
        public TreeViewFileExplorerViewModel Folder
        {
            get { return folder; }
            set
            {
                SetProperty(ref folder, value, () => Folder);
            }
        }

        LibraryRegistrationSelectedFolderInfoViewModel folderView;
        /// <summary>
        /// Selected folder infomation view
        /// </summary>
        public LibraryRegistrationSelectedFolderInfoViewModel FolderView
        {
            get { return folderView; }
            set
            {
                SetProperty(ref folderView, value, () => FolderView);
            }
        }

        LibraryFolderViewModel libraryFolder;
        /// <summary>
        /// LibraryFolder of Library Registration
        /// </summary>
        public LibraryFolderViewModel LibraryFolder
        {
            get { return libraryFolder; }
            set
            {
                SetProperty(ref libraryFolder, value, () => LibraryFolder);
            }
        }

        public override ObservableCollection<CommandViewModel> Commands
        {
            get
            {
                // The list is built once, on first read, into the base's commands field. The order
                // here is the order in which the commands are listed.
                if (commands == null)
                {
                    commands = new ObservableCollection<CommandViewModel>();
                    commands.Add(new CommandViewModel(Framework.Resources.Properties.Resources.Property, PropertyCommand));
                    commands.Add(new CommandViewModel(Framework.Resources.Properties.Resources.Trim, TrimCommand));
                    commands.Add(new CommandViewModel(Framework.Resources.Properties.Resources.Delete, DeleteCommand));
                    commands.Add(new CommandViewModel(Framework.Resources.Properties.Resources.Rename, RenameCommand));
                    commands.Add(new CommandViewModel(Framework.Resources.Properties.Resources.Play, PlayAudioFileCommand));
                }
                return commands;
            }
        }

        /// <summary>
        /// Should be used instead of Commands (in some special case, context menu need save other data context)
        /// </summary>
        public override ObservableCollection<CommandViewModel> CommandContextMenus
        {
            get
            {
                // The list is built once. It wraps the same commands as Commands plus Select All,
                // in a different order.
                if (commandContextMenus == null)
                {
                    commandContextMenus = new ObservableCollection<CommandViewModel>();
                    commandContextMenus.Add(new CommandViewModel(Framework.Resources.Properties.Resources.SelectAll, SelectAllCommand));
                    commandContextMenus.Add(new CommandViewModel(Framework.Resources.Properties.Resources.Play, PlayAudioFileCommand));
                    commandContextMenus.Add(new CommandViewModel(Framework.Resources.Properties.Resources.Rename, RenameCommand));
                    commandContextMenus.Add(new CommandViewModel(Framework.Resources.Properties.Resources.Delete, DeleteCommand));
                    commandContextMenus.Add(new CommandViewModel(Framework.Resources.Properties.Resources.Trim, TrimCommand));
                    commandContextMenus.Add(new CommandViewModel(Framework.Resources.Properties.Resources.Property, PropertyCommand));
                }
                return commandContextMenus;
            }
        }

        void folder_FolderSelected(object sender, EventArgs e)
        {
            // sender is cast to WELVINIAFolder, so FolderSelected must be raised with the chosen
            // folder as sender. Each selection creates a new folder view, which drops the previous
            // view's file list and selection.
            FolderView = new LibraryRegistrationSelectedFolderInfoViewModel((WELVINIAFolder)sender, CommandContextMenus, false);
        }


        /// <summary>
        /// Do control operation play
        /// </summary>
        protected override void ExecutePlayAudioFile()
        {
            try
            {
                // The two checks are independent. If the library grid has a selected index and the
                // folder view also has a selected file, both files are played, one modal player
                // after the other, because ShowDialog blocks until the first player closes.
                // SelectedIndexItem must be below Files.Count, or the indexer throws before the
                // null check runs.
                if (LibraryFolder.SelectedIndexItem >= 0 && LibraryFolder.Files[LibraryFolder.SelectedIndexItem] != null)
                {
                    List<WELVINIAAudioFile> list = new List<WELVINIAAudioFile>();
                    list.Add(LibraryFolder.Files[LibraryFolder.SelectedIndexItem]);

                    WELVINIA.App.View.AudioSetting.PlayBackPlayList playAudioView = new WELVINIA.App.View.AudioSetting.PlayBackPlayList();
                    PlayAudioFileViewModel playAudioViewModel = new PlayAudioFileViewModel(list);
                    // CloseScreen closes the player window. Setting playAudioView to null only
                    // clears the variable that the lambda captured.
                    playAudioViewModel.CloseScreen += () =>
                    {
                        playAudioView.Close();
                        playAudioView = null;
                    };
                    playAudioView.DataContext = playAudioViewModel;
                    playAudioView.ShowDialog();
                }

                if (folderView.SelectedFile != null)
                {
                    List<WELVINIAAudioFile> list = new List<WELVINIAAudioFile>();
                    list.Add(folderView.SelectedFile);

                    WELVINIA.App.View.AudioSetting.PlayBackPlayList playAudioView = new WELVINIA.App.View.AudioSetting.PlayBackPlayList();
                    PlayAudioFileViewModel playAudioViewModel = new PlayAudioFileViewModel(list);
                    playAudioViewModel.CloseScreen += () =>
                    {
                        playAudioView.Close();
                        playAudioView = null;
                    };
                    playAudioView.DataContext = playAudioViewModel;
                    playAudioView.ShowDialog();
                }
            }
            catch
            {
                // The exception is rethrown unchanged, so playback failures reach whoever ran the
                // command.
                throw;
            }
        }

        /// <summary>
        /// Do control operation property
        /// </summary>
        protected override void OnPropertyFile()
        {
            try
            {
                // As with play, both grids are checked in turn, and each can open its own modal
                // property window. A file whose Duration and Size are both zero is treated as
                // unreadable: the throw jumps to the catch, which shows the invalid-format error.
                // Example: Duration 0 with Size 44 still opens the dialog; only 0 and 0 together
                // is rejected.
                if (LibraryFolder.SelectedIndexItem >= 0 && LibraryFolder.Files[LibraryFolder.SelectedIndexItem] != null)
                {
                    if (LibraryFolder.Files[LibraryFolder.SelectedIndexItem].Duration == 0 && LibraryFolder.Files[LibraryFolder.SelectedIndexItem].Size == 0)
                    {
                        throw new Exception();
                    }
                    AudioPropertyFile view = new AudioPropertyFile();
                    AudioPropertyViewModel viewModel = new AudioPropertyViewModel(LibraryFolder.Files[LibraryFolder.SelectedIndexItem].Path, LibraryFolder.Files[LibraryFolder.SelectedIndexItem].StatusAudioFile);
                    view.DataContext = viewModel;
                    view.ShowDialog();
                }

                if (folderView.SelectedFile != null)
                {
                    if (folderView.SelectedFile.Duration == 0 && folderView.SelectedFile.Size == 0)
                    {
                        throw new Exception();
                    }
                    AudioPropertyFile view = new AudioPropertyFile();
                    AudioPropertyViewModel viewModel = new AudioPropertyViewModel(folderView.SelectedFile.Path, folderView.SelectedFile.StatusAudioFile);
                    view.DataContext = viewModel;
                    view.ShowDialog();
                }
            }
            catch (Exception)
            {
                // Every exception ends in this one invalid-format message, whether it comes from
                // the zero check or from opening the window. If the library branch throws, the
                // folder view branch is never reached.
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeInvalidFormatNew);                
            }
        }

        private string resultMessage;
        public string InteractionResultMessage
        {
            get { return resultMessage; }
            set
            {
                resultMessage = value;
                // Change notification is raised with a name string, so renaming the property
                // requires renaming this literal too.
                base.OnPropertyChanged("InteractionResultMessage");
            }
        }

        // Delete multi file in library folder
        private void DeleteMultiFilesLibraryFolder(List<WELVINIAAudioFile> lists)
        {
            // The user is asked about the first file, and the method then recurses on the rest.
            // Example with [a, b, c]: Yes on a deletes it and recurses on [b, c]. No on b drops it
            // and recurses on [c]. Yes to All on c deletes every file still in the list. Any other
            // answer ends the run and leaves the remaining files alone. Each Yes or No answer adds
            // one stack frame.
            this.lists = lists;
            if (this.lists != null && this.lists.Count > 0)
            {
                // A null first item also ends the run, without asking about the later items.
                WELVINIAAudioFile item = this.lists[0];
                if (item != null)
                {
                    WELVINIAMessageBoxResult deleteFileResult = CustomMessageBox.ShowDialogYesToAll(string.Format(Framework.Resources.Properties.Resources.ConfirmDeleteWavFile, item.Name), Framework.Resources.Properties.Resources.TitleMsgWarning,
                          Framework.Resources.Properties.Resources.ButtonYesToAllDelete, MessageBoxImage.Warning);
                    if (deleteFileResult == WELVINIAMessageBoxResult.Yes)
                    {
                        DeleteFileInLibraryFolder(item);
                        this.lists.Remove(item);
                        DeleteMultiFilesLibraryFolder(this.lists);
                        // isDeleted is set only after the recursive call has handled the rest of
                        // the list.
                        isDeleted = true;
                        return;
                    }
                    else if (deleteFileResult == WELVINIAMessageBoxResult.YesToAll)
                    {
                        // Enumerating this list is not disturbed, because
                        // DeleteFileInLibraryFolder removes from other collections, not from this
                        // one.
                        foreach (WELVINIAAudioFile file in lists)
                        {
                            DeleteFileInLibraryFolder(file);
                            isDeleted = true;
                        }
                    }
                    else if (deleteFileResult == WELVINIAMessageBoxResult.No)
                    {
                        this.lists.Remove(item);
                        DeleteMultiFilesLibraryFolder(this.lists);
                    }
                     
                }
            }
        }

        // Do delete audio file in library folder
        private void DeleteFileInLibraryFolder(WELVINIAAudioFile audioFile)
        {
            // A file used by a fixed message is left untouched, both on disk and in every list, so
            // confirming its deletion has no effect.
            if (audioFile.StatusAudioFile == StatusAudioFile.ExistsInFixedMessage)
            {
                return;
            }
            
            // The disk file is deleted first. If FileHandler.DeleteFile throws, no list changes,
            // and the exception reaches OnDeleteItem's catch.
            FileHandler.DeleteFile(audioFile.Path);

            ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.Remove(audioFile);
            // The same object is then removed from the message workspace list, the audio setting's
            // LibraryFiles, the library folder's Children and the grid.
            Father.AudioSetting.LibraryFiles.Remove(audioFile);
            Father.AudioSetting.LibraryFolder.Children.Remove(audioFile);
            LibraryFolder.Files.Remove(audioFile);
        }

        // Delete multi file in folder view
        private void DeleteMultiFilesFolderView(List<WELVINIAAudioFile> lists)
        {
            // The prompt and recursion match the library version, with two differences: there is
            // no fixed-message check, and no library list is touched. Each confirmed file is
            // deleted from disk and from FolderView.Files only.
            this.lists = lists;
            if (this.lists != null && this.lists.Count > 0)
            {
                WELVINIAAudioFile item = this.lists[0];
                if (item != null)
                {
                    WELVINIAMessageBoxResult deleteFileResult = CustomMessageBox.ShowDialogYesToAll(string.Format(Framework.Resources.Properties.Resources.ConfirmDeleteWavFile, item.Name), Framework.Resources.Properties.Resources.TitleMsgWarning,
                          Framework.Resources.Properties.Resources.ButtonYesToAllDelete, MessageBoxImage.Warning);
                    if (deleteFileResult == WELVINIAMessageBoxResult.Yes)
                    {
                        DeleteFileInFolderView(item);
                        this.lists.Remove(item);
                        DeleteMultiFilesFolderView(this.lists);
                        return;
                    }
                    else if (deleteFileResult == WELVINIAMessageBoxResult.YesToAll)
                    {
                        // Yes to All deletes every file remaining in the list, including the one
                        // just asked about.
                        foreach (WELVINIAAudioFile file in lists)
                        {
                            DeleteFileInFolderView(file);
                        }
                    }
                    else if (deleteFileResult == WELVINIAMessageBoxResult.No)
                    {
                        this.lists.Remove(item);
                        DeleteMultiFilesFolderView(this.lists);
                    }
                }
            }
        }

        // Do delete audio file in folder view
        private void DeleteFileInFolderView(WELVINIAAudioFile audioFile)
        {            
            // A failing disk delete throws before the grid changes, so the entry stays visible.
            FileHandler.DeleteFile(audioFile.Path);
            FolderView.Files.Remove(audioFile);
        }

        protected override void OnDeleteItem(object param)
        {
            try
            {
                // lists is the shared working field. Clearing it drops anything left from an
                // earlier delete or copy before it is refilled.
                lists.Clear();
                string successMessage;

                // The library grid wins whenever it has a SelectedFile. The folder view is used
                // only when the library grid has none.
                if (LibraryFolder.SelectedFile != null)
                {
                    // When TestSelected records no multi-selection, the target comes from
                    // SelectedIndexItem and is confirmed with a plain Yes/No box.
                    if (LibraryFolder.TestSelected.Count == 0)
                    {
                        WELVINIAAudioFile audioFile = LibraryFolder.Files[LibraryFolder.SelectedIndexItem];
                        successMessage = string.Format(Framework.Resources.Properties.Resources.ConfirmDeleteWavFile, audioFile.Name);

                        if (CustomMessageBox.ShowDialog(successMessage, Framework.Resources.Properties.Resources.TitleMsgWarning,
                            WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning) == WELVINIAMessageBoxResult.Yes)
                        {
                            DeleteFileInLibraryFolder(audioFile);
                        }
                    }
                    else if (LibraryFolder.TestSelected.Count == 1)
                    {
                        WELVINIAAudioFile audioFile = (WELVINIAAudioFile)LibraryFolder.TestSelected[0];
                        successMessage = string.Format(Framework.Resources.Properties.Resources.ConfirmDeleteWavFile, audioFile.Name);

                        if (CustomMessageBox.ShowDialog(successMessage, Framework.Resources.Properties.Resources.TitleMsgWarning,
                            WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning) == WELVINIAMessageBoxResult.Yes)
                        {
                            DeleteFileInLibraryFolder(audioFile);
                        }
                    }
                    else
                    {
                        // For a multi-selection, files used by a fixed message are left out before
                        // any prompt. Example: three selected files, one of them a fixed-message
                        // file, give at most two prompts.
                        foreach (WELVINIAAudioFile item in LibraryFolder.TestSelected)
                        {
                            if (item.StatusAudioFile != StatusAudioFile.ExistsInFixedMessage)
                            {
                                lists.Add(item);
                            }
                        }
                        isDeleted = false;
                        DeleteMultiFilesLibraryFolder(lists);
                    }
                }
                else if (FolderView.TestSelected != null && FolderView.TestSelected.Count > 0)
                {
                    // In the folder view, a null or empty TestSelected means nothing is deleted.
                    if (FolderView.TestSelected.Count == 1)
                    {
                        WELVINIAAudioFile audioFile = (WELVINIAAudioFile)FolderView.TestSelected[0];
                        successMessage = string.Format(Framework.Resources.Properties.Resources.ConfirmDeleteWavFile, audioFile.Name);

                        if (CustomMessageBox.ShowDialog(successMessage, Framework.Resources.Properties.Resources.TitleMsgWarning,
                            WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning) == WELVINIAMessageBoxResult.Yes)
                        {
                            DeleteFileInFolderView(audioFile);
                        }
                    }
                    else if (FolderView.TestSelected.Count > 1)
                    {
                        foreach (WELVINIAAudioFile item in FolderView.TestSelected)
                        {
                            lists.Add(item);
                        }
                        DeleteMultiFilesFolderView(lists);
                    }
                }
            }
            catch (Exception)
            {
                // Any exception here, including a failed disk delete, shows the generic failure
                // message. Files deleted before the failure stay deleted.
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.OperationUnSuccess);
            } 
        }

        protected override void OnRenameItem()
        {
            // Khoi tao va hien thi dialog rename
            ReNameDialogView renamedialog = new ReNameDialogView();
            // The library grid takes precedence over the folder view, as it does for delete and
            // trim.
            if (LibraryFolder.SelectedIndexItem >= 0 && LibraryFolder.Files[LibraryFolder.SelectedIndexItem] != null)
            {
                // The index is captured before the rename and sent afterwards with the token
                // GridLibraryFocus, because Files is replaced in between.
                int tmp = LibraryFolder.SelectedIndexItem;
                ProcessRename(renamedialog, LibraryFolder.Files[LibraryFolder.SelectedIndexItem]);

                LibraryFolder.Files = new SortableObservableCollection<WELVINIAAudioFile>(LibraryFolder.Files);
                Messenger.Default.Send<int>(tmp, "GridLibraryFocus");
            }
            else if (FolderView.SelectedFile != null)
            {
                // The folder view's index is captured the same way and sent with the token
                // GridFolderFocus after FolderView.Files is rebuilt.
                int tmp = FolderView.SelectedIndexItem; 
                ProcessRename(renamedialog, FolderView.SelectedFile);

                FolderView.Files = new SortableObservableCollection<WELVINIAAudioFile>(FolderView.Files); 
                Messenger.Default.Send<int>(tmp, "GridFolderFocus");
            } 
        }

        // Control process change name audio file
        private void ProcessRename(ReNameDialogView renamedialog, WELVINIAAudioFile audioFile)
        {
            // The dialog's view model reports the chosen name through Close. All of the rename
            // work runs inside that callback while ShowDialog below is still blocking.
            ReNameDialogViewModel viewModel = new ReNameDialogViewModel(audioFile, Mode.Remane);
            viewModel.Close += new ReNameDialogViewModel.CloseHandler(delegate(string name)
            {
                // kiem tra bo trong ten file da truoc do va ten file moi co khac nhau khong
                if (audioFile.Name != name)
                {
                    // isStatusValid stays true unless the user refuses to overwrite an existing
                    // target. An unchanged name skips all checks and only closes the dialog.
                    bool isStatusValid = true;
                    // The new path joins the current file's directory and the new name with "//".
                    // The same join is repeated when Path is updated after the move, so the two
                    // paths agree.
                    string newName = Path.GetDirectoryName(audioFile.Path) + "//" + name;
                    // The fixed-message check looks in whichever grid has a SelectedFile, library
                    // first. A name belonging to a fixed-message file is refused with an error.
                    // The return skips renamedialog.Close, so the dialog stays open for another
                    // name.
                    if (LibraryFolder.SelectedFile != null)
                    {
                        WELVINIAAudioFile file = LibraryFolder.Files.FirstOrDefault(p => p.Name == name);
                        if (file != null && file.StatusAudioFile == StatusAudioFile.ExistsInFixedMessage)
                        {
                            CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeInvalidFileName);
                            return;
                        }
                    }
                    else if (FolderView.SelectedFile != null)
                    {
                        WELVINIAAudioFile file = FolderView.Files.FirstOrDefault(p => p.Name == name);
                        if (file != null && file.StatusAudioFile == StatusAudioFile.ExistsInFixedMessage)
                        {
                            CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeInvalidFileName);
                            return;
                        }
                    }

                    // Overwrite confirmation is asked only when a file already exists at the
                    // target and the new name differs from the old one in more than letter case. A
                    // case-only rename, such as a.wav to A.wav, goes straight to the move.
                    if (File.Exists(newName) && !string.Equals(Path.GetFileName(audioFile.Path), name, StringComparison.OrdinalIgnoreCase))
                    {
                        if (CustomMessageBox.ShowDialog(Framework.Resources.Properties.Resources.ConfirmAudioAlreadyRegsitered, Framework.Resources.Properties.Resources.TitleMsgWarning,
                            WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning) != WELVINIAMessageBoxResult.Yes)
                        {
                            isStatusValid = false;
                        }
                        else
                        {
                            // After Yes, the existing target is deleted from disk. Entries with
                            // that name are then removed from the grid whose TestSelected is not
                            // empty, library first. In the library case, the message workspace
                            // list loses its entry too.
                            File.Delete(newName);

                            if (LibraryFolder.TestSelected.Count > 0)
                            {
                                LibraryFolder.Files.Where(p => p.Name == name).ToList().ForEach(p => { LibraryFolder.Files.Remove(p); });
                                WELVINIAAudioFile fileReplace = ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.FirstOrDefault(p => p.Name == name);
                                if (fileReplace != null)
                                {
                                    ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.Remove(fileReplace);
                                }
                            }
                            else if (FolderView.TestSelected.Count > 0)
                            {
                                FolderView.Files.Where(p => p.Name == name).ToList().ForEach(p => { FolderView.Files.Remove(p); });
                            }
                        }
                    }

                    // The move runs only when no overwrite was refused. Name and Path are updated
                    // after File.Move, so a failing move leaves the model with its old name.
                    if (isStatusValid)
                    {
                        File.Move(audioFile.Path, newName);
                        audioFile.Name = name;
                        audioFile.Path = Path.GetDirectoryName(audioFile.Path) + "//" + name;
                    }
                }

                // Dong rename dialog
                renamedialog.Close();
            });
            renamedialog.DataContext = viewModel;
            // ShowDialog returns once the callback closes the window. OnRenameItem then rebuilds
            // the grid and restores focus.
            renamedialog.ShowDialog();
        }        

        /// <summary>
        /// Do control operation add to grid (load list wav file to Library folder)
        /// </summary>
        /// <param name="param"></param>
        protected override void OnAddToGrid(object param)
        {
            // The folder view's selected index is kept for the GridFolderFocus message sent after
            // the copy. param must be an IList of WELVINIAAudioFile. A null or differently shaped
            // payload fails inside the try and shows the generic error.
            int tmp = this.FolderView.SelectedIndexItem;
            List<WELVINIAAudioFile> selectedFiles = new List<WELVINIAAudioFile>();
            IList files = param as IList;
            // Each call creates a new progress window. Its cancel button runs
            // showWait_CancelHandler.
            showWait = new ShowProgress();
            showWait.Title = Framework.Resources.Properties.Resources.TitleProgressScreenCopyAudio;
            showWait.Content = Framework.Resources.Properties.Resources.TitleShowProgressbarCopyAudio;

            showWait.CancelHandler += showWait_CancelHandler;

            Exception returnException = null;

            try
            {
                // Files whose name matches a fixed-message entry already in the library are
                // dropped before copying. Example: dropping x.wav and y.wav while the library
                // lists a fixed-message y.wav copies only x.wav.
                for (int i = 0; i < files.Count; i++)
                {
                    if (!LibraryFolder.Files.Any(p => p.StatusAudioFile == StatusAudioFile.ExistsInFixedMessage && p.Name == ((WELVINIAAudioFile)files[i]).Name))
                    {
                        selectedFiles.Add(((WELVINIAAudioFile)files[i]));
                    }
                }

                // The copy runs on a worker thread so that the UI thread can show the modal
                // progress window. Prompts and list changes from the worker are sent back to the
                // UI thread with Dispatcher.Invoke.
                newThread = new Thread(delegate()
                {
                    try
                    {
                        if (selectedFiles != null)
                        {
                            // A single file is copied only if its format is Valid; an invalid one
                            // is skipped silently. If a file of that name already exists in the
                            // library folder, the user is asked before it is overwritten.
                            if (selectedFiles.Count == 1)
                            {
                                WELVINIAAudioFile item = selectedFiles[0];
                                if (item.IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
                                {
                                    if (FileHandler.IsAlreadyExist(item.Path, this.libraryFolder.Folder.Path))
                                    {
                                        WELVINIAMessageBoxResult result = WELVINIAMessageBoxResult.None;
                                        // Invoke blocks the worker until the dialog is answered on
                                        // the UI thread. The answer comes back through the
                                        // captured result variable.
                                        Application.Current.Dispatcher.Invoke(new Action(() =>
                                        {
                                            result = CustomMessageBox.ShowDialog(string.Format(Framework.Resources.Properties.Resources.ConfirmOverwriteFileInFolder, item.Name), Framework.Resources.Properties.Resources.TitleMsgWarning,
                                           WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning);
                                        }));

                                        if (result == WELVINIAMessageBoxResult.Yes)
                                        {
                                            this.CopyFile(item);
                                        }
                                    }
                                    else
                                    {
                                        this.CopyFile(item);
                                    }
                                }
                            }
                            else if (selectedFiles.Count > 1)
                            {
                                // Several files are copied into the shared lists and handed to
                                // AddToAll, which prompts for each existing file and shrinks that
                                // list as it goes.
                                lists.Clear();
                                foreach (WELVINIAAudioFile file in selectedFiles)
                                {
                                    lists.Add(file);
                                }
                                this.AddToAll(lists);
                            }
                        }
                        else if (this.FolderView.TestSelected != null)
                        {
                            foreach (WELVINIAAudioFile item in this.FolderView.TestSelected)
                            {
                                this.CopyFile(item);
                            }
                        }
                    }
                    catch (Exception aex)
                    {
                        // The worker stores its exception instead of letting it escape, because an
                        // unhandled exception on a thread ends the process. The exception is
                        // rethrown on the UI thread below.
                        returnException = aex;
                    }

                    // Closing the progress window from the worker, through the dispatcher, is what
                    // lets ShowDialog below return on the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            if (showWait != null)
                            {
                                showWait.Close();
                            }
                        }));
                });
                newThread.SetApartmentState(ApartmentState.STA);
                newThread.Start();

                // When OnAddToGrid runs on the UI thread, this Invoke runs ShowDialog directly.
                // ShowDialog blocks until the worker or the cancel handler closes the window.
                // Meanwhile it keeps pumping the dispatcher, so the worker's Invoke calls are
                // still served.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    showWait.ShowDialog();
                }));

                // returnException is read only after the progress window has closed.
                if (returnException != null)
                {
                    throw returnException;
                }

                // The library folder is reread from disk so that the copied files are reconciled
                // across the grids. The null sender and arguments are ignored by the handler.
                this.LibraryFolder_Refresh(null, null);
                Messenger.Default.Send<int>(tmp, "GridFolderFocus");
            }
            catch (Exception)
            {
                // Errors from the worker or from the filtering above end in this generic message.
                // Files copied before the error stay copied.
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }

        // Handle show wait cancel
        private void showWait_CancelHandler()
        {
            // When a copy thread exists, the cancel flag is set on FileHandler. The handler then
            // polls every 100 ms while the thread's state is exactly Running. A thread blocked in
            // Dispatcher.Invoke or sleeping reports WaitSleepJoin, so the loop also ends in that
            // case, not only when the thread has stopped.
            if (newThread != null)
            {
                FileHandler.CancelFileCopy = true;
                while (newThread.ThreadState == ThreadState.Running)
                {
                    Thread.Sleep(100);
                }

                // CopyFile clears currentFileCopy only after a copy has been registered in every
                // list. A non-empty value here therefore names a destination whose copy did not
                // get that far, and that file is deleted.
                if (!String.IsNullOrEmpty(currentFileCopy) && File.Exists(currentFileCopy))
                {
                    File.Delete(currentFileCopy);
                }
            }

            // The window is closed here as well, which ends the ShowDialog call in OnAddToGrid.
            if (showWait != null)
            {
                showWait.Close();
            }
        }

        // Add to all for option yes
        private void AddToAll(List<WELVINIAAudioFile> lists)
        {
            // This runs on the worker thread. It handles the first file of the list, then recurses
            // on the rest. Example with [a, b, c], where b and c already exist in the library: a
            // is copied without a prompt. Yes on b copies it. Yes to All on c copies c and every
            // other valid file still listed. No skips the file, and any other answer stops the
            // run.
            try
            {
                this.lists = lists;
                if (this.lists != null && this.lists.Count > 0)
                {
                    WELVINIAAudioFile item = this.lists[0];
                    if (item != null)
                    {
                        if (item.IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
                        {
                            WELVINIAMessageBoxResult result = WELVINIAMessageBoxResult.None;

                            // The prompt appears only when FileHandler.IsAlreadyExist reports that
                            // the file is already in the library folder path. New files are copied
                            // without asking.
                            if (FileHandler.IsAlreadyExist(item.Path, this.libraryFolder.Folder.Path))
                            {
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    result = CustomMessageBox.ShowDialogYesToAll(string.Format(Framework.Resources.Properties.Resources.ConfirmOverwriteFileInFolder, item.Name), Framework.Resources.Properties.Resources.TitleMsgWarning,
                                Framework.Resources.Properties.Resources.ButtonYesToAllOverwrite, MessageBoxImage.Warning);
                                }));

                                if (result == WELVINIAMessageBoxResult.Yes)
                                {                                    
                                    this.CopyFile(item);
                                    this.lists.Remove(item);

                                    this.AddToAll(this.lists);
                                }
                                else if (result == WELVINIAMessageBoxResult.YesToAll)
                                {
                                    // Yes to All copies every valid file still in the list, the
                                    // current one included, without further prompts, and then
                                    // returns.
                                    foreach (WELVINIAAudioFile file in lists)
                                    {
                                        if (file.IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
                                        {
                                            this.CopyFile(file);
                                        }
                                    }
                                    return;
                                }
                                else if (result == WELVINIAMessageBoxResult.No)
                                {
                                    this.lists.Remove(item);
                                    this.AddToAll(this.lists);
                                }
                            }
                            else
                            {                                                               
                                // Xuu ly copy file vao folder
                                this.CopyFile(item);
                                this.lists.Remove(item);
                                this.AddToAll(this.lists);
                            }
                        }
                        else
                        {
                            // An invalid first file is dropped without a prompt, and the recursion
                            // continues with the rest.
                            this.lists.Remove(item);
                            this.AddToAll(this.lists);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged to the worker delegate in OnAddToGrid, which
                // stores it for the UI thread.
                throw;
            } 
        }

        // Copy file audio from folder view to library folder
        private void CopyFile(WELVINIAAudioFile item)
        {
            // This is called on the worker thread. The destination path, the library folder path
            // joined with the source file name, is recorded first, so a cancel during
            // FileHandler.CopyFile can delete the partial file. Example: copying x.wav into
            // library path L records L\x.wav.
            try
            {             
                // get current file copy
                currentFileCopy = this.libraryFolder.Folder.Path + "\\" + Path.GetFileName(item.Path);

                // When FileHandler.CopyFile returns false, no list changes and currentFileCopy
                // keeps the destination path.
                if(FileHandler.CopyFile(item.Path, this.libraryFolder.Folder.Path))
                {               

                // The new entry points into the library folder and is marked both valid and as
                // existing in the library folder.
                WELVINIAAudioFile newitem = new WELVINIAAudioFile(item, this.libraryFolder.Folder.Path);
                newitem.IsFileValid = ValidationWavAudioFile.StatusFile.Valid;
                newitem.StatusAudioFile = StatusAudioFile.ExistsInLibraryFolder;
                
                // In each list below, any entry with the same name is removed before newitem is
                // added, so overwriting a file leaves one entry per name. Lookups run on the
                // worker thread, and changes to bound collections go through Dispatcher.Invoke so
                // they happen on the UI thread.
                WELVINIAAudioFile tmp = this.LibraryFolder.Files.FirstOrDefault(p => p.Name == newitem.Name);
                if (tmp != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        this.LibraryFolder.Files.Remove(tmp);
                    }));
                }

                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.libraryFolder.Files.Add(newitem);
                    this.libraryFolder.Files = new SortableObservableCollection<WELVINIAAudioFile>(this.libraryFolder.Files);
                }));

                // Children can hold more than audio files. Only entries whose runtime type name is
                // exactly WELVINIAAudioFile are compared by name, and the cast after && runs only
                // for those.
                tmp = (WELVINIAAudioFile)Father.AudioSetting.LibraryFolder.Children.FirstOrDefault(p => p.GetType().Name == "WELVINIAAudioFile" && ((WELVINIAAudioFile)p).Name == newitem.Name);
                if (tmp != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Father.AudioSetting.LibraryFolder.Children.Remove(tmp);
                    }));
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Father.AudioSetting.LibraryFolder.Children.Add(newitem);
                }));

                tmp = Setting.LibraryFiles.FirstOrDefault(p => p.Name == newitem.Name);
                if (tmp != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Setting.LibraryFiles.Remove(tmp);
                    }));
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Setting.LibraryFiles.Add(newitem);
                }));

                // When Setting and Father.AudioSetting share one collection, this lookup finds the
                // newitem just added and replaces it with itself.
                tmp = Father.AudioSetting.LibraryFiles.FirstOrDefault(p => p.Name == newitem.Name);
                if (tmp != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Father.AudioSetting.LibraryFiles.Remove(tmp);
                    }));
                }
                Father.AudioSetting.LibraryFiles.Add(newitem);

                tmp = ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.FirstOrDefault(p => p.Name == newitem.Name);
                if (tmp != null)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.Remove(tmp);
                    }));
                }
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.Add(newitem);
                    ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.Sort(p => p.Name);
                })); 

                // currentFileCopy is cleared only after every list is updated, so a later cancel
                // cannot delete a completed copy.
                currentFileCopy = "";
            }
            }
            catch (Exception)
            {
                // The exception is rethrown to AddToAll or to the worker delegate, which stores it
                // for the UI thread.
                throw;
            }
        } 
        
        /// <summary>
        /// trim audio file
        /// </summary> 
        protected override void ExecuteTrimAudioFile()
        {
            // The library grid takes precedence, and the return after its dialog keeps the folder
            // branch from also running. The trimming dialog raises TrimFileHandler with the output
            // file name, which is taken to be in the same directory as the selected file.
            if (LibraryFolder.SelectedIndexItem >= 0 && LibraryFolder.Files[LibraryFolder.SelectedIndexItem] != null)
            {
                AudioTrimmingFile view = new AudioTrimmingFile();
                AudioTrimmingFileViewModel viewModel = new AudioTrimmingFileViewModel(LibraryFolder.Files[LibraryFolder.SelectedIndexItem].Path);
                viewModel.TrimFileHandler += delegate(string outputName)
                {     
                    // The entry is built from the trimmed file on disk. The directory is read from
                    // SelectedFile at the moment the handler runs.
                    WELVINIAAudioFile item = CreateFileAudio(Path.GetDirectoryName(LibraryFolder.SelectedFile.Path) + "\\" + outputName);

                    // Entries named like the output are removed before the new one is added. This
                    // happens in the grid, the audio setting's LibraryFiles, the message workspace
                    // list and the folder Children, so trimming onto an existing name replaces
                    // that entry everywhere.
                    LibraryFolder.Files.Where(p => p.Name == outputName).ToList().ForEach(p => { LibraryFolder.Files.Remove(p); });
                    LibraryFolder.Files.Add(item);
                     
                    Father.AudioSetting.LibraryFiles.Where(p => p.Name == outputName).ToList().ForEach(p => { Father.AudioSetting.LibraryFiles.Remove(p); });
                    Father.AudioSetting.LibraryFiles.Add(item);

                    ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.Where(p => p.Name == outputName).ToList().ForEach(p => { ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.Remove(p); });
                    ((SDMessageRegistrationWorkSpaceViewModel)Father.Workspaces[1]).LibraryFolder.Files.Add(item);

                    LibraryFolder.Folder.Children.Where(p => p.Name == outputName).ToList().ForEach(p => { LibraryFolder.Folder.Children.Remove(p); });
                    LibraryFolder.Folder.Children.Add(item);

                    LibraryFolder.Files = new SortableObservableCollection<WELVINIAAudioFile>(LibraryFolder.Files);
                };
                view.DataContext = viewModel;
                view.ShowDialog();
                return;
            }

            if (FolderView.SelectedFile != null)
            {
                AudioTrimmingFile view = new AudioTrimmingFile();
                AudioTrimmingFileViewModel viewModel = new AudioTrimmingFileViewModel(FolderView.SelectedFile.Path);
                viewModel.TrimFileHandler += delegate(string outputName)
                { 
                    WELVINIAAudioFile item = CreateFileAudio(Path.GetDirectoryName(FolderView.SelectedFile.Path) + "\\" + outputName);
                     
                    // For a file outside the library, only the folder view's list is updated.
                    FolderView.Files.Where(p => p.Name == outputName).ToList().ForEach(p => { FolderView.Files.Remove(p); });
                    FolderView.Files.Add(item); 
                };
                view.DataContext = viewModel;
                view.ShowDialog();
            }
        }


        // Create audio file data
        private WELVINIAAudioFile CreateFileAudio(string path)
        {
            // The file is opened through AudioFileFactory and its metadata copied. The header
            // fields are read by casting to WAVFile, so the factory must return a WAV file or the
            // cast throws. The audio file is disposed once the values are copied.
            AudioFile file = AudioFileFactory.CreateAudioFile(path);
            WELVINIAAudioFile item = new WELVINIAAudioFile();
            item.Name = Path.GetFileName(path);
            item.Path = path;
            // Duration is stored in milliseconds; for example, a 2.5 second file gives 2500.
            item.Duration = file.Duration.TotalMilliseconds;
            item.Size = (int)file.Size;
            item.SampleRate = ((WAVFile)file).WaveFmtChunk.SampleRate;
            item.BitRate = ((WAVFile)file).WaveFmtChunk.BitRate;
            item.Channel = ((WAVFile)file).WaveFmtChunk.Channels;
            // The validity from CheckValidFormat decides whether play, trim, rename and add are
            // enabled for this entry.
            item.IsFileValid = ValidationWavAudioFile.CheckValidFormat(((WAVFile)file)); 
            file.Dispose();

            return item;
        }

        /// <summary>
        /// Do action
        /// </summary>
        /// <returns></returns>
        protected override bool CanDoAction()
        {
            // Returns true when either grid has a selected file.
            if ((LibraryFolder != null && LibraryFolder.SelectedFile != null) || (FolderView != null && FolderView.SelectedFile != null))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Do action add
        /// </summary>
        /// <returns></returns>
        protected override bool CanDoActionAdd()
        { 
            // Returns true as soon as one selected folder-view item is a valid audio file.
            // Example: selecting one invalid and one valid file enables Add, and the copy later
            // skips the invalid one.
            if(this.FolderView != null && this.FolderView.TestSelected != null)
            {
                foreach (object item in this.FolderView.TestSelected)
                {
                    if(item is WELVINIAAudioFile && ((WELVINIAAudioFile)item).IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Do action play
        /// </summary>
        /// <returns></returns>
        protected override bool CanDoActionPlay()
        {
            // A multi-selection in either grid disables playing. Otherwise, the selected file in
            // either grid must be Valid.
            if ((LibraryFolder != null && LibraryFolder.TestSelected.Count > 1) || (FolderView != null && FolderView.TestSelected.Count > 1))
            {
                return false;
            }

            if (LibraryFolder != null && LibraryFolder.SelectedFile != null && LibraryFolder.SelectedFile.IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
            {
                return true;
            }

            if (FolderView != null && FolderView.SelectedFile != null && FolderView.SelectedFile.IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Do action property
        /// </summary>
        /// <returns></returns>
        protected override bool CanDoActionProperty()
        {
            // Uses the same single-selection rule as Play but does not require validity, because
            // OnPropertyFile reports unreadable files itself.
            if ((LibraryFolder != null && LibraryFolder.TestSelected.Count > 1) || (FolderView != null && FolderView.TestSelected.Count > 1))
            {
                return false;
            }

            if (LibraryFolder != null && LibraryFolder.SelectedFile != null)
            {
                return true;
            }

            if (FolderView != null && FolderView.SelectedFile != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Do action rename
        /// </summary>
        /// <returns></returns>
        protected override bool CanDoActionRename()
        {
            if ((LibraryFolder != null && LibraryFolder.TestSelected.Count > 1) || (FolderView != null && FolderView.TestSelected.Count > 1))
            {
                return false;
            }

            // In the library grid, only files whose status is ExistsInLibraryFolder can be
            // renamed. In the folder view, a valid file is enough.
            if (LibraryFolder != null && LibraryFolder.SelectedFile != null && LibraryFolder.SelectedFile.IsFileValid == ValidationWavAudioFile.StatusFile.Valid && LibraryFolder.SelectedFile.StatusAudioFile == StatusAudioFile.ExistsInLibraryFolder)
            {
                return true;
            }

            if (FolderView != null && FolderView.SelectedFile != null && FolderView.SelectedFile.IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Do action delete
        /// </summary>
        /// <returns></returns>
        protected override bool CanDoActionDelete()
        {
            // The library targets are the multi-selection or, without one, the single selected
            // file. Delete is enabled if any target has the status ExistsInLibraryFolder, and
            // OnDeleteItem skips the fixed-message ones. Example: selecting two fixed-message
            // files and one library file enables Delete, and only the library file is deleted.
            IList _files = LibraryFolder.TestSelected;
            List<WELVINIAAudioFile> lstTmp = new  List<WELVINIAAudioFile>();
            if (_files.Count > 0)
            {
                foreach (WELVINIAAudioFile item in _files)
                {
                    lstTmp.Add(item);
                }
            }
            else if (LibraryFolder.SelectedFile != null)
            {
                lstTmp.Add(LibraryFolder.SelectedFile);
            }

            if (LibraryFolder != null && LibraryFolder.SelectedFile != null)
            {
                if (lstTmp.Any(p => p.StatusAudioFile == StatusAudioFile.ExistsInLibraryFolder))
                {
                    return true;
                } 
            }

            // Any selected file in the folder view enables Delete.
            if (FolderView != null && FolderView.SelectedFile != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Do action trim
        /// </summary>
        /// <returns></returns>
        protected override bool CanDoActionTrim()
        {
            // Trim follows the same rule as Play.
            if ((LibraryFolder != null && LibraryFolder.TestSelected.Count > 1) || (FolderView != null && FolderView.TestSelected.Count > 1))
            {
                return false;
            }

            if (LibraryFolder != null && LibraryFolder.SelectedFile != null && LibraryFolder.SelectedFile.IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
            {
                return true;
            }

            if (FolderView != null && FolderView.SelectedFile != null && FolderView.SelectedFile.IsFileValid == ValidationWavAudioFile.StatusFile.Valid)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Select all
        /// </summary>
        public override void OnSelectAllItem()
        {
            // The two grids are handled independently: each grid that has a SelectedFile gets all
            // its files selected. The message sent with the token DoSelectAll carries a prefix
            // plus the current selected index, focus/ for the library grid and focus_folder/ for
            // the folder view.
            if (LibraryFolder.SelectedFile != null)
            {
                LibraryFolder.TestSelected = LibraryFolder.Files;
                LibraryFolder.SelectedFiles = LibraryFolder.Files;
                LibraryFolder.TestSelected = LibraryFolder.Files;
                Messenger.Default.Send<string>("focus/" + LibraryFolder.SelectedIndexItem, "DoSelectAll");
            }

            if (FolderView.SelectedFile != null)
            {
                FolderView.TestSelected = FolderView.Files;
                FolderView.SelectedFiles = FolderView.Files;
                FolderView.TestSelected = FolderView.Files;
                Messenger.Default.Send<string>("focus_folder/" + FolderView.SelectedIndexItem, "DoSelectAll");
            }
        }

        /// <summary>
        /// do action select all item
        /// </summary>
        /// <returns></returns>
        protected override bool CanDoActionSelectAll()
        {
            // Select All is offered when either grid has any files, even if neither has a selected
            // file. In that case OnSelectAllItem changes nothing.
            if (FolderView != null && FolderView.Files != null && FolderView.Files.Count > 0)
            {
                return true;
            }
            if (LibraryFolder != null && LibraryFolder.Files != null && LibraryFolder.Files.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Do Dispose
        /// </summary>
        public void Dispose()
        {
            // Only the folder tree is disposed.
            if(this.Folder != null)
            {
                this.Folder.Dispose();
            }
        }
    }
}
