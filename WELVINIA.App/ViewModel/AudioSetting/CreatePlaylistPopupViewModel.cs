/*
 * Backs a popup for building playlists: one grid lists the SD messages that hold data, and each
 * playlist gets its own SelectedPlayListGridViewViewModel, built in the same order as Playlist.
 * Setting SelectedPlaylist finds its index in Playlist, makes the matching grid model current and
 * subscribes to that model's drag-drop action, which refreshes TotalTimePlayList and empties Data.
 * Insert and delete treat a playlist as 127 slots (indices 0 to 126). They shift entries, fill
 * freed slots with entries holding DMRSDMessage(0), and renumber OrderInPlaylist from 1. Closing
 * raises OnRequestCloseView with the grid models as sender.
 */
using WELVINIA.App.Converter;
using WELVINIA.App.Model;
using WELVINIA.App.View.AudioSetting;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Behavior.BehaviorWol;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    /// <summary>
    /// Implementing IDropTarget lets a drag-drop behavior call Drop below, which writes dropped
    /// files into SDMessages.
    /// </summary>
    public class CreatePlaylistPopupViewModel : WELVINIAFileGridViewModel, IDropTarget
    {
        /// <summary>
        /// The owning workspace: its Setting supplies the SD messages and playlists, and DeleteFile
        /// writes into its audiosetting.PlayLists directly.
        /// </summary>
        public PlaylistCreateWorkspaceViewModel father;
        private ObservableCollection<DMRSDMessage> sdMessages;
        private ObservableCollection<SelectedPlayListGridViewViewModel> selectedPlayListGridViewModels;

        /// <summary>
        /// The order of these steps matters: sdMessages and playlist must be set before
        /// SelectedPlaylist, because its setter calls Playlist.IndexOf and builds
        /// SelectedPlayListGridViewModels from playlist.
        /// </summary>
        public CreatePlaylistPopupViewModel(PlaylistCreateWorkspaceViewModel playlistCreateWorkspaceViewModel, WELVINIAPlayList selectedPlaylist)
        {
            father = playlistCreateWorkspaceViewModel;
            sdMessages = playlistCreateWorkspaceViewModel.Setting.GetSDMessageHaveData();
            playlist = playlistCreateWorkspaceViewModel.Setting.audiosetting.PlayLists;
            SelectedPlaylist = selectedPlaylist;
            int index = Playlist.IndexOf(SelectedPlaylist);
            if (index >= 0)
            {
                SelectedPlayListGridViewModel = SelectedPlayListGridViewModels[index];
                SelectedPlayListGridViewModel.actionAdragdrop += SelectedPlayListGridViewModel_actionAdragdrop;
            }
        }

        /// <summary>
        /// Runs when the current grid model reports a drag-drop. Playlist contents may have
        /// changed, so the total is re-read. Assigning an empty Data also clears CountRecordDrop
        /// through the Data setter.
        /// </summary>
        public void SelectedPlayListGridViewModel_actionAdragdrop()
        {
            OnPropertyChanged("TotalTimePlayList");
            Data = new Infrastructure.Behavior.SortableObservableCollection<WELVINIAAudioFile>();
        }

        /// <summary>
        /// Builds a new collection from SDMessages on every read, so adding to or removing from the
        /// result leaves SDMessages unchanged.
        /// </summary>
        public override Infrastructure.Behavior.SortableObservableCollection<WELVINIAAudioFile> Files
        {
            get
            {
                Infrastructure.Behavior.SortableObservableCollection<WELVINIAAudioFile> files;
                files = new Infrastructure.Behavior.SortableObservableCollection<WELVINIAAudioFile>();

                foreach (DMRSDMessage sD in this.SDMessages)
                {
                    files.Add(sD);
                }
                return files;
            }
        }

        public ObservableCollection<DMRSDMessage> SDMessages
        {
            get
            {
                return sdMessages;
            }
            set
            {
                sdMessages = value;
            }
        }

        /// <summary>
        /// Built on first read, so the list reflects playlist as it was at that moment; playlists
        /// added later get no grid model unless this is reassigned.
        /// </summary>
        public ObservableCollection<SelectedPlayListGridViewViewModel> SelectedPlayListGridViewModels
        {
            get
            {
                if (selectedPlayListGridViewModels == null)
                {
                    GenerateSelectedPlayListGridViewViewModels();
                }
                return selectedPlayListGridViewModels;
            }
            set
            {
                SetProperty(ref selectedPlayListGridViewModels, value, "SelectedPlayListGridViewModels");
            }
        }

        /// <summary>
        /// Creates one grid model per playlist in the same order, so index i here belongs to
        /// Playlist[i]; SelectedPlaylist relies on this to map a playlist to its grid. Each model
        /// receives this popup's Commands and CommandsContextMenu.
        /// </summary>
        private void GenerateSelectedPlayListGridViewViewModels()
        {
            selectedPlayListGridViewModels = new ObservableCollection<SelectedPlayListGridViewViewModel>();
            for (int i = 0; i < playlist.Count; i++)
            {
                SelectedPlayListGridViewViewModel model = new SelectedPlayListGridViewViewModel(playlist[i], Commands, CommandsContextMenu, true);
                selectedPlayListGridViewModels.Add(model);
            }
        }

        private SelectedPlayListGridViewViewModel selectedPlayListGridViewModel;

        /// <summary>
        /// When no grid model has been assigned, a standalone one is built from SelectedPlaylist
        /// and cached; with no playlist selected the getter returns null and caches nothing.
        /// </summary>
        public SelectedPlayListGridViewViewModel SelectedPlayListGridViewModel
        {
            get
            {
                if (selectedPlayListGridViewModel == null)
                {
                    if (SelectedPlaylist == null)
                    {
                        return null;
                    }
                    selectedPlayListGridViewModel = new SelectedPlayListGridViewViewModel(SelectedPlaylist);
                }
                return selectedPlayListGridViewModel;
            }

            set
            {
                selectedPlayListGridViewModel = value;
            }
        }

        private ICommand addCommand;

        public ICommand AddCommand
        {
            get
            {
                if (addCommand == null)
                {
                    addCommand = new DelegateCommand((param) => this.OnAddToGrid(param));
                }
                return addCommand;
            }
        }

        /// <summary>
        /// param must be an IList of WELVINIAAudioFile items; anything else makes the foreach or
        /// the cast throw. Data is replaced rather than appended to, so CountRecordDrop shows only
        /// the count of this drop, for example "3" for three files, or null for none.
        /// </summary>
        private void OnAddToGrid(object param)
        {
            Data = new Infrastructure.Behavior.SortableObservableCollection<WELVINIAAudioFile>();
            foreach (var source_param in param as IList)
            {
                Data.Add((WELVINIAAudioFile)source_param);
            }
            // Clears any cursor override so the normal arrow shows again.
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

        private ColumnConfig sdMessageColumnConfig;

        /// <summary>
        /// Built once, with a single column bound to Name and a DMRSDMessageIndexConverter for the
        /// index column.
        /// </summary>
        public ColumnConfig SDMessageColumnConfig
        {
            get
            {
                if (sdMessageColumnConfig == null)
                {
                    sdMessageColumnConfig = new ColumnConfig(true, true)
                    {
                        IndexConverter = new DMRSDMessageIndexConverter(),
                        Columns = new List<Column>()
                        {
                            new Column() { Header = "名称", BindingPath = "Name" }
                        }
                    };
                }
                return sdMessageColumnConfig;
            }
        }

        private ObservableCollection<CommandViewModel> commands;

        /// <summary>
        /// Toolbar commands (close, play), built once and also handed to every grid model.
        /// </summary>
        public override ObservableCollection<CommandViewModel> Commands
        {
            get
            {
                if (commands == null)
                {
                    commands = new ObservableCollection<CommandViewModel>();
                    commands.Add(new CommandViewModel(Resources.ButtonClose, CloseCommand));
                    commands.Add(new CommandViewModel(Resources.Play, PlayCommand));
                }
                return commands;
            }
        }

        private ObservableCollection<CommandViewModel> commandsContextMenu;

        /// <summary>
        /// Right-click menu commands (insert, delete, play), built once and shared with every grid
        /// model.
        /// </summary>
        public ObservableCollection<CommandViewModel> CommandsContextMenu
        {
            get
            {
                if (commandsContextMenu == null)
                {
                    commandsContextMenu = new ObservableCollection<CommandViewModel>();
                    commandsContextMenu.Add(new CommandViewModel(Resources.Insert, InsertCommand));
                    commandsContextMenu.Add(new CommandViewModel(Resources.Delete, DeleteCommand));
                    commandsContextMenu.Add(new CommandViewModel(Resources.Play, PlayCommand));
                }
                return commandsContextMenu;
            }
        }
        private ObservableCollection<WELVINIAPlayList> playlist;
        /// <summary>
        /// The same collection instance as the workspace's audiosetting.PlayLists, so indices here
        /// match the stored playlists.
        /// </summary>
        public ObservableCollection<WELVINIAPlayList> Playlist
        {
            get
            {
                return playlist;
            }
        }

        private WELVINIAPlayList selectedPlaylist;
        public WELVINIAPlayList SelectedPlaylist
        {
            get
            {
                return selectedPlaylist;
            }
            // After the field changes, the matching grid model is found by index. Because that
            // assignment goes through a setter that raises no notification,
            // SelectedPlayListGridViewModel and TotalTimePlayList are announced here. A playlist
            // not in Playlist (index -1) leaves the current grid model untouched.
            set
            {
                SetProperty(ref selectedPlaylist, value, "SelectedPlaylist");
                int index = Playlist.IndexOf(selectedPlaylist);
                if (index >= 0)
                {
                    SelectedPlayListGridViewModel = SelectedPlayListGridViewModels[index];

                    SelectedPlayListGridViewModel.actionAdragdrop += SelectedPlayListGridViewModel_actionAdragdrop;
                    this.OnPropertyChanged("SelectedPlayListGridViewModel");
                    OnPropertyChanged("TotalTimePlayList");
                }
            }
        }

        private ObservableCommandWrapper gridCommands;

        /// <summary>
        /// Commands for the grid itself (delete, insert), built once.
        /// </summary>
        public ObservableCommandWrapper GridCommands
        {
            get
            {
                if (gridCommands == null)
                {
                    gridCommands = new ObservableCommandWrapper();
                    gridCommands.Commands = new ObservableCollection<CommandViewModel>();
                    gridCommands.Commands.Add(new CommandViewModel(Resources.Delete, DeleteCommand));
                    gridCommands.Commands.Add(new CommandViewModel(Resources.Insert, InsertCommand));
                }
                return gridCommands;
            }
        }

        /// <summary>
        /// Runs only after the user confirms. indexPlayist locates the stored playlist that
        /// DeleteFile also writes to.
        /// </summary>
        protected override void DeleteHandler()
        {
            if (CustomMessageBox.ShowDialog(Resources.ConfirmDeleteSDfromPlaylist, Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == WELVINIAMessageBoxResult.Yes)
            {
                int indexPlayist = Playlist.IndexOf(selectedPlaylist);
                if (SelectedPlayListGridViewModel.TestSelected != null)
                {
                    // The selection is copied first, because each DeleteFile replaces entries in
                    // Files, and the selection list may change while it is being looped over.
                    IList source_files = SelectedPlayListGridViewModel.TestSelected;
                    List<DMRSDMessageInPlayList> source_files_list = new List<DMRSDMessageInPlayList>();
                    foreach (DMRSDMessageInPlayList sd in source_files)
                    {
                        source_files_list.Add(sd);
                    }

                    foreach (DMRSDMessageInPlayList sd in source_files_list)
                    {
                        // The position is looked up anew for each entry, because every earlier
                        // delete shifts the later entries down by one.
                        int position = SelectedPlayListGridViewModel.Files.IndexOf(sd);
                        DeleteFile(position, indexPlayist);
                    }

                    OnPropertyChanged("TotalTimePlayList");

                    // After the shifts, OrderInPlaylist is rewritten to 1..n so each slot's order
                    // matches its position.
                    for (int i = 0; i < SelectedPlayListGridViewModel.Files.Count(); i++)
                    {
                        SelectedPlayListGridViewModel.Files[i].OrderInPlaylist = i + 1;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the selected playlist's Duration on every access; it throws when no playlist is
        /// selected.
        /// </summary>
        public double TotalTimePlayList
        {
            get
            {
                return selectedPlaylist.Duration;
            }
        }

        /// <summary>
        /// Inserts an empty slot before the selected entry, or at the top when nothing is selected.
        /// </summary>
        protected override void OnInsertItem()
        {
            if (SelectedPlayListGridViewModel.SelectedFile != null)
            {
                int position = SelectedPlayListGridViewModel.Files.IndexOf(SelectedPlayListGridViewModel.SelectedFile);
                InsertFiles(position);
            }
            else
            {
                InsertFiles(0);
            }
        }

        /// <summary>
        /// Removes slot index by shifting every later slot up one place, both in the grid's Files
        /// and in the stored playlist's Items. fileswait is a snapshot, so each shift reads the
        /// values from before any overwrite.
        /// </summary>
        private void DeleteFile(int index, int indexplaylist)
        {
            ObservableCollection<DMRSDMessageInPlayList> fileswait = new ObservableCollection<DMRSDMessageInPlayList>(SelectedPlayListGridViewModel.Files);
            // Covers slots index to 126, so both lists need at least 127 entries. For example,
            // with index 3, slots 3..125 get the entries that were at 4..126, and slot 126 becomes
            // empty.
            for (int i = index; i < 127; i++)
            {
                if (i <= 125)
                {
                    SelectedPlayListGridViewModel.Files[i] = fileswait[i + 1];
                    father.Setting.audiosetting.PlayLists[indexplaylist].Items[i] = fileswait[i + 1];
                }
                else
                {
                    // The last slot has no successor, so it gets a fresh empty entry with
                    // OrderInPlaylist 127. Separate instances are created for Items and Files.
                    father.Setting.audiosetting.PlayLists[indexplaylist].Items[i] = new DMRSDMessageInPlayList()
                    {
                        SDMessage = new DMRSDMessage(0),
                        OrderInPlaylist = i + 1
                    };
                    SelectedPlayListGridViewModel.Files[i] = new DMRSDMessageInPlayList()
                    {
                        SDMessage = new DMRSDMessage(0),
                        OrderInPlaylist = i + 1
                    };
                }
            }
        }

        /// <summary>
        /// Keeps the slot count fixed: an empty entry goes in at index and the last slot is
        /// dropped.
        /// </summary>
        private void InsertFiles(int index)
        {
            // Slot 126 counts as free when it has no SDMessage or its TargetSource is null. In
            // that case the insert goes ahead without asking, because the dropped slot is empty.
            if (SelectedPlayListGridViewModel.Files[126].SDMessage == null || SelectedPlayListGridViewModel.Files[126].SDMessage.TargetSource == null)
            {
                SelectedPlayListGridViewModel.Files.Insert(index, new DMRSDMessageInPlayList() { SDMessage = new DMRSDMessage(0), OrderInPlaylist = index + 1 });
                SelectedPlayListGridViewModel.Files.RemoveAt(SelectedPlayListGridViewModel.Files.Count - 1);
                for (int i = 0; i < SelectedPlayListGridViewModel.Files.Count; i++)
                {
                    SelectedPlayListGridViewModel.Files[i].OrderInPlaylist = i + 1;
                }
            }
            else
            {
                // The last slot holds a message that the insert would push out, so the user must
                // confirm first.
                if (CustomMessageBox.ShowDialog(Resources.ConfirmInsertCreatePlayList, Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == WELVINIAMessageBoxResult.Yes)
                {
                    SelectedPlayListGridViewModel.Files.Insert(index, new DMRSDMessageInPlayList() { SDMessage = new DMRSDMessage(0), OrderInPlaylist = index + 1 });
                    SelectedPlayListGridViewModel.Files.RemoveAt(SelectedPlayListGridViewModel.Files.Count - 1);
                    for (int i = 0; i < SelectedPlayListGridViewModel.Files.Count; i++)
                    {
                        SelectedPlayListGridViewModel.Files[i].OrderInPlaylist = i + 1;
                    }
                }
            }
        }

        private ICommand closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new DelegateCommand((param) => { this.CloseHandler(); });
                }
                return closeCommand;
            }
        }

        /// <summary>
        /// Backing delegate for OnRequestCloseView; CloseHandler invokes it.
        /// </summary>
        private EventHandler<EventArgs> to;

        public void CloseHandler()
        {
            if (to != null)
                to(SelectedPlayListGridViewModels, EventArgs.Empty);
        }

        /// <summary>
        /// Custom accessors update the handler list without a lock.
        /// </summary>
        public event EventHandler<EventArgs> OnRequestCloseView
        {
            add
            {
                EventHandler<EventArgs> handler2;
                EventHandler<EventArgs> to = this.to;
                // Reads the current delegate, builds the combined one, and swaps it in only if the
                // field still holds what was read. If another thread changed it in between, the
                // loop retries with the new value, so no add is lost.
                do
                {
                    handler2 = to;
                    EventHandler<EventArgs> handler3 = (EventHandler<EventArgs>)Delegate.Combine(handler2, value);
                    to = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.to, handler3, handler2);
                }
                while (to != handler2);
            }
            remove
            {
                EventHandler<EventArgs> handler2;
                EventHandler<EventArgs> to = this.to;
                // Same retry loop as add, removing the handler instead.
                do
                {
                    handler2 = to;
                    EventHandler<EventArgs> handler3 = (EventHandler<EventArgs>)Delegate.Remove(handler2, value);
                    to = System.Threading.Interlocked.CompareExchange<EventHandler<EventArgs>>(ref this.to, handler3, handler2);
                }
                while (to != handler2);
            }
        }

        /// <summary>
        /// Does nothing while EnableDrop is false or when the dropped data isn't an IList.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            if (EnableDrop)
            {
                if (dropInfo.Data != null)
                {
                    IList items = dropInfo.Data as IList;
                    if (items != null)
                    {
                        int insertIndex = dropInfo.InsertIndex;
                        foreach (WELVINIAAudioFile item in items)
                        {
                            // Overwrites SDMessages from InsertIndex onward instead of inserting,
                            // so the count stays the same. For example, two items dropped at index
                            // 5 replace entries 5 and 6. An index past the end throws, and an item
                            // that is not a DMRSDMessage fails the cast.
                            this.SDMessages[insertIndex++] = (DMRSDMessage)item;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Plays only the selected entry's SD message, in a modal playback window; ShowDialog
        /// blocks until that window closes.
        /// </summary>
        protected override void OnPlayHandler()
        {
            try
            {
                if (SelectedPlayListGridViewModel.SelectedFile != null)
                {
                    if (SelectedPlayListGridViewModel.SelectedFile.SDMessage != null)
                    {
                        List<WELVINIAAudioFile> renderFiles = new List<WELVINIAAudioFile>();
                        renderFiles.Add(SelectedPlayListGridViewModel.SelectedFile.SDMessage);

                        PlayBackPlayList playAudioView = new PlayBackPlayList();

                        PlayAudioFileViewModel playAudiofileViewModel = new PlayAudioFileViewModel(renderFiles);

                        // The playback view model closes the window itself through CloseScreen.
                        playAudiofileViewModel.CloseScreen += () =>
                        {
                            playAudioView.Close();
                            playAudioView = null;
                        };

                        playAudioView.DataContext = playAudiofileViewModel;
                        playAudioView.ShowDialog();
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Play is allowed only for exactly one selected entry whose message exists and has a
        /// positive Duration.
        /// </summary>
        protected override bool CanDoActionPlay()
        {
            if (SelectedPlayListGridViewModel != null
                    && SelectedPlayListGridViewModel.TestSelected.Count == 1
                    && SelectedPlayListGridViewModel.SelectedFile != null
                    && SelectedPlayListGridViewModel.SelectedFile.SDMessage != null
                    && SelectedPlayListGridViewModel.SelectedFile.SDMessage.Duration > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when any entry at or after the first selected entry's OrderInPlaylist has
        /// an SD message with IDInNo above 0, and false when nothing is selected.
        /// </summary>
        protected override bool OnCancelDelete()
        {
            if (SelectedPlayListGridViewModel != null
                && SelectedPlayListGridViewModel.TestSelected != null
                && SelectedPlayListGridViewModel.TestSelected.Count > 0)
            {
                return SelectedPlayListGridViewModel.Files.Any(
                                p => p.OrderInPlaylist >= ((DMRSDMessageInPlayList)SelectedPlayListGridViewModel.TestSelected[0]).OrderInPlaylist
                                && p.SDMessage.IDInNo > 0);
            }
            return false;
        }
        private Point positionMouseMove;

        /// <summary>
        /// Position is derived from this point, so its change is announced too.
        /// </summary>
        public Point PositionMouseMove
        {
            set
            {
                SetProperty(ref positionMouseMove, value, "PositionMouseMove");
                OnPropertyChanged("Position");
            }
            get
            {
                return positionMouseMove;
            }
        }
        /// <summary>
        /// A 10-by-20 rectangle whose top-left corner is the last mouse position, for example (40,
        /// 60) gives a rect from (40, 60) to (50, 80).
        /// </summary>
        public Rect Position
        {
            get
            {
                Point point1 = PositionMouseMove;
                return new Rect(point1.X, PositionMouseMove.Y, 10, 20);
            }
        }
        private Infrastructure.Behavior.SortableObservableCollection<WELVINIAAudioFile> data;

        /// <summary>
        /// The setter also passes the new collection to the current grid model. An empty collection
        /// clears CountRecordDrop, and a null one leaves it as it was.
        /// </summary>
        public Infrastructure.Behavior.SortableObservableCollection<WELVINIAAudioFile> Data
        {
            set
            {
                SetProperty(ref data, value, "Data");
                if (SelectedPlayListGridViewModel != null)
                    SelectedPlayListGridViewModel.Data = value;
                if (data != null && data.Count == 0)
                {
                    CountRecordDrop = null;
                }
            }
            get
            {
                // Creates an empty collection on first read and sorts it by IDInNo on every read,
                // so callers always see it in that order.
                if (data == null)
                {
                    data = new Infrastructure.Behavior.SortableObservableCollection<WELVINIAAudioFile>();
                }
                data.Sort(p => p.IDInNo);
                return data;
            }
        }
        private string countRecordDrop;

        /// <summary>
        /// Count of the last dropped or added files as text, or null when there are none.
        /// </summary>
        public string CountRecordDrop
        {
            set
            {
                SetProperty(ref countRecordDrop, value, "CountRecordDrop");
            }
            get
            {
                return countRecordDrop;
            }
        }
    }
}
