/*
 * Backs a data grid that shows one playlist's rows and lets audio messages be placed into those
 * rows. A constructor copies the playlist's identity, timing values and items into Files. Dropping
 * files on the grid, or running the selection-changed command with a row, writes incoming messages
 * into consecutive existing rows starting at that row. Each written row is marked registered and
 * given a silent time of 10, and then actionAdragdrop is raised so the owner can react. Commands
 * and CommandsContextMenu are either supplied by the caller or created lazily, and Drop does
 * anything only while EnableDrop is set.
 */
namespace WELVINIA.App.ViewModel.AudioSetting
{
    #region using

    using WELVINIA.Framework.Domain.AudioSetting;
    using WELVINIA.Framework.Domain.TreeView;
    using WELVINIA.Infrastructure.Behavior;
    using WELVINIA.Infrastructure.Behavior.BehaviorWol;
    using WELVINIA.Infrastructure.MVVM;
    using WELVINIA.Infrastructure.MVVM.Messaging;
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    #endregion

    public class SelectedPlayListGridViewViewModel : ViewModelBase, IDropTarget
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public int Interval { get; set; }
        public int Frequency { get; set; }

        /// <summary>
        /// Parent popup that InitFromPlayList falls back on for a playlist; it stays null for every
        /// constructor except the one taking a CreatePlaylistPopupViewModel.
        /// </summary>
        private CreatePlaylistPopupViewModel father = null;
        private DMRSDMessageInPlayList selectedFile;
        public DMRSDMessageInPlayList SelectedFile
        {
            set { SetProperty(ref selectedFile, value, () => SelectedFile); }
            get { return selectedFile; }
        }

        private ObservableCollection<DMRSDMessageInPlayList> files;
        public ObservableCollection<DMRSDMessageInPlayList> Files
        {
            get { return files; }
            set { SetProperty(ref files, value, () => Files); }
        }

        private ObservableCollection<CommandViewModel> commands;
        private ObservableCollection<CommandViewModel> commandsContextMenu;

        /// <summary>
        /// Value that NumberSDMessage reports when no row lacks a target source.
        /// </summary>
        private int MAX = 125;
        private IList _selectedModels = new ArrayList();
        private WELVINIAPlayList selectedPlaylist;
        private ICommand selectionChangedCommand;
        private ObservableCollection<WELVINIAAudioFile> data;

        /// <summary>
        /// Raised at the end of Drop (when drops are enabled) and of the selection command (when a
        /// row was passed), even if no row was written.
        /// </summary>
        public event Action actionAdragdrop;

        public SelectedPlayListGridViewViewModel(WELVINIAPlayList playlist)
        {
            InitFromPlayList(playlist);
        }
        public SelectedPlayListGridViewViewModel()
        {

        }
        public SelectedPlayListGridViewViewModel(WELVINIAPlayList selectedPlaylist, ObservableCollection<CommandViewModel> commands, ObservableCollection<CommandViewModel> commandsContextMenu, bool enableDrop)
        {
            this.selectedPlaylist = selectedPlaylist;
            this.Commands = commands;
            this.EnableDrop = enableDrop;
            this.CommandsContextMenu = commandsContextMenu;
            InitFromPlayList(selectedPlaylist);
        }

        /// <summary>
        /// When the parent has no selected playlist, null reaches InitFromPlayList, which then
        /// takes the parent's first playlist; this works only because father is stored before that
        /// call.
        /// </summary>
        public SelectedPlayListGridViewViewModel(CreatePlaylistPopupViewModel father, ObservableCollection<CommandViewModel> commands, ObservableCollection<CommandViewModel> commandsContextMenu, bool enableDrop)
        {
            if (father.SelectedPlaylist == null)
            {
                selectedPlaylist = father.Playlist[0];
            }
            this.father = father;
            this.selectedPlaylist = father.SelectedPlaylist;
         
            this.Commands = commands;
            this.EnableDrop = enableDrop;
            this.CommandsContextMenu = commandsContextMenu;
            InitFromPlayList(selectedPlaylist);
        }

        /// <summary>
        /// Copies identity and timing values, then rebuilds Files as a new collection holding
        /// references to the playlist's own item objects, so edits made through the rows change
        /// those items. A null playlist requires father to be set.
        /// </summary>
        private void InitFromPlayList(WELVINIAPlayList playlist)
        {
            if (playlist == null)
            {
                playlist = this.father.Playlist[0];
            }
            int index = 1; 
            ID = playlist.ID;
            Name = playlist.Name;
            Interval = playlist.Interval;
            Frequency = playlist.Frequency;
            this.Files = new ObservableCollection<DMRSDMessageInPlayList>();
            foreach (var file in playlist.Items)
            {
                Files.Add(file);
                NumberSDMessage = index;
                index++;
            }
            index = 0;
        }

        /// <summary>
        /// ham tra ve so luong ban tin Sd trong playlist
        /// </summary>
        public int NumberSDMessage
        {
            // Returns the zero-based index of the first row whose message has no TargetSource; for
            // example, rows with sources set, set, missing give 2. With no such row, including
            // when Files is empty, it returns MAX (125). Every row must carry a non-null
            // SDMessage.
            get
            {
                ObservableCollection<DMRSDMessage> arrSDMessage = new ObservableCollection<DMRSDMessage>(this.Files.Select(p => p.SDMessage));
                for (int i = 0; i < arrSDMessage.Count; i++)
                {
                    if (arrSDMessage[i].TargetSource == null)
                       return i;
                }
                return MAX;

            }
            // Assigned values are discarded; the getter always recomputes the count from Files.
            set
            {
                
            }
        }
        /// <summary>
        /// thuộc tính yêu cầu trong datagrid
        /// </summary>
        public IList TestSelected
        {
            // Holds whatever list the grid binds as its selected items; the setter replaces the
            // reference and notifies under the name TestSelected.
            get { return _selectedModels; }
            set
            {
                _selectedModels = value;
                OnPropertyChanged("TestSelected");
            }
        }


        public virtual ObservableCollection<CommandViewModel> Commands
        {
            get
            {
                // Five default entries, all bound to FakeCommand, are built only if no command
                // list was supplied or assigned before the first read.
                if (commands == null)
                {
                    commands = new ObservableCollection<CommandViewModel>();
                    commands.Add(new CommandViewModel("プロパティ", this.FakeCommand));
                    commands.Add(new CommandViewModel("トリミング", this.FakeCommand));
                    commands.Add(new CommandViewModel("削除", this.FakeCommand));
                    commands.Add(new CommandViewModel("ファイル名変更", this.FakeCommand));
                    commands.Add(new CommandViewModel("再生", this.FakeCommand));

                }
                return commands;
            }
            set { commands = value; }
        }
        public virtual ObservableCollection<CommandViewModel> CommandsContextMenu
        {
            get
            {
                #region Get list Command on context Menu
                // An empty list is created on first read when none was supplied.
                if (commandsContextMenu == null)
                {
                    commandsContextMenu = new ObservableCollection<CommandViewModel>();
                }
                #endregion

                return commandsContextMenu;
            }
            set { commandsContextMenu = value; }
        }

        public bool EnableDrop { get; set; }

        #region Drop
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            // When EnableDrop is false nothing happens, and actionAdragdrop is not raised.
            if (EnableDrop)
            {
                // Rows are overwritten starting at the insert position; no new rows are inserted.
                int index = dropInfo.InsertIndex;
                if (dropInfo.Data != null)
                {
                    var source = new SortableObservableCollection<WELVINIAAudioFile>();

                    // Every dragged element must be a WELVINIAAudioFile, otherwise the cast
                    // throws.
                    foreach (var cell in dropInfo.Data as IList)
                    {
                        ((IList)source).Add((WELVINIAAudioFile)cell);
                    }

                    // Sorting by IDInNo makes rows follow that number rather than the order in
                    // which items were dragged.
                    source.Sort(p => p.IDInNo);
                    if (source != null)
                    {
                        foreach (DMRSDMessage item in source)
                        {
                            // Items past the last row are skipped. For example, with five rows,
                            // InsertIndex 3 and four dropped files, rows 3 and 4 get the two
                            // lowest IDInNo values and the other two files are discarded.
                            if (index < Files.Count)
                            {
                                var target = this.Files[dropInfo.InsertIndex];
                                item.IsRegisterInPlaylist = true;                     
                                Files[index].SDMessage = item;
                                Files[index].SilentTime = 10;
                               index++;
                            }
                        }
                    }
                }
                if (actionAdragdrop != null)
                {
                    this.actionAdragdrop();
                }           
            }
        }

        public ICommand SelectionChangedCommand
        {
            get
            {
                // Created once on first read and reused afterwards.
                if (selectionChangedCommand == null)
                    selectionChangedCommand = new DelegateCommand((param) => OnSelectionChangedCommand(param));
                return selectionChangedCommand;
            }
        }



        /// <summary>
        /// Bo chon toan bo nhung dong da tung chon truoc do, giu nguyen dong SDMessage
        /// </summary>
        /// <param name="param"></param>
        private void OnSelectionChangedCommand(object param)
        {           
            // Data is never null because its getter creates an empty collection, so only a null
            // row stops the command. A non-null param must be a DMRSDMessageInPlayList.
            if (param != null && this.Data != null)
            {
                // OrderInPlaylist is one-based, hence the order - 1 indexing below.
                int order = (param as DMRSDMessageInPlayList).OrderInPlaylist;
               // Sends Data's count as a string under the UnselectAllCells token before any row is
               // rewritten.
               Messenger.Default.Send(this.Data.Count.ToString(), "UnselectAllCells");

                foreach (DMRSDMessage cell in this.Data)
                {
                    // Fills consecutive rows from the chosen one. For example, order 4 with five
                    // rows and three files fills Files[3] and Files[4] and skips the third file.
                    if (order <= Files.Count)
                    {
                        cell.IsRegisterInPlaylist = true;                       
                        Files[order - 1].SDMessage = cell;
                        Files[order - 1].SilentTime = 10;
                        order++;
                    }
                }
                if (actionAdragdrop != null)
                {
                    this.actionAdragdrop();
                }
            }
        }

        public void DragOver(IDropInfo dropInfo)
        {

        }
        #endregion

        /// <summary>
        /// Audio files waiting to be placed by the selection command; the collection is created
        /// empty on first read, so callers never see null.
        /// </summary>
        public ObservableCollection<WELVINIAAudioFile> Data
        {
            set
            {
                SetProperty(ref data, value, () => Data);
            }
            get
            {
                if (data == null)
                    data = new ObservableCollection<WELVINIAAudioFile>();
                return data;
            }
        }


    }
}
