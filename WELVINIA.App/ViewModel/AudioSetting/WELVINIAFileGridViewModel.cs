/*
 * Backs a grid of audio files that the view binds to: it holds the file list, the current
 * selection, column definitions and a set of commands, and acts as a drop target for dragged
 * items. The file list either comes from a folder, rebuilt from the folder's children on each
 * read, or from a collection passed to a constructor. Most commands call empty virtual hooks and
 * are disabled by default predicates, so derived classes supply delete, insert, play and
 * double-click behaviour. Dropped files are added to the list and copied into the default library
 * folder. The refresh command only raises the Refresh event for listeners to react to.
 */
using WELVINIA.App.Model;
using WELVINIA.App.View;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure.Behavior;
using WELVINIA.Infrastructure.Behavior.BehaviorWol;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using WELVINIA.App.Converter;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    public class WELVINIAFileGridViewModel : ViewModelBase, IDropTarget
    {
        /// <summary>
        /// Raised by the refresh command with a null sender and null event args, so handlers cannot
        /// learn from the arguments which grid raised it.
        /// </summary>
        public event EventHandler Refresh;

        private ObservableCollection<WELVINIAPlayList> playList;
        private WELVINIAAudioSetting setting;

        public WELVINIAFolder Folder { get; set; }
        public override string DisplayName
        {
            get
            {
                return base.DisplayName;
            }
            set
            {
                base.DisplayName = value;
            }
        }
        /// <summary>
        /// Calls the virtual ConfigColumn, so an override in a derived class runs before that
        /// class's own constructor body.
        /// </summary>
        protected WELVINIAFileGridViewModel() { ConfigColumn(); }
        public WELVINIAFileGridViewModel(WELVINIAFolder folder)
            : this()
        {
            Folder = folder;
        }

        /// <summary>
        /// Clears the selection explicitly. The given command list replaces the default entries
        /// that Commands would otherwise build, unless null is passed.
        /// </summary>
        public WELVINIAFileGridViewModel(WELVINIAFolder folder, ObservableCollection<CommandViewModel> commands)
            : this()
        {
            Folder = folder;
            this.commands = commands;
            SelectedFile = null;
        }

        public WELVINIAFileGridViewModel(WELVINIAFolder folder, ObservableCollection<CommandViewModel> commands, bool enableDrop)
            : this()
        {
            Folder = folder;
            this.commands = commands;
            SelectedFile = null;
            EnableDrop = enableDrop;
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so ConfigColumn is not run and
        /// ColumnConfig stays null. Files is sorted by name here, and the getter sorts again on
        /// every read while Folder is null.
        /// </summary>
        public WELVINIAFileGridViewModel(SortableObservableCollection<WELVINIAAudioFile> files, ObservableCollection<CommandViewModel> commands, bool enabledrop)
        {
            Files = files;
            this.commands = commands;
            EnableDrop = enabledrop;
            Files.Sort(p => p.Name);
        }

        /// <summary>
        /// Files is not set here, so the first read of Files creates an empty collection.
        /// </summary>
        public WELVINIAFileGridViewModel(ObservableCollection<DMRSDMessage> sdMessages, ObservableCollection<CommandViewModel> commands, bool enabledrop)
        {
            this.commands = commands;
            EnableDrop = enabledrop;
        }

        public WELVINIAFileGridViewModel(ObservableCollection<WELVINIAPlayList> playList, ObservableCollection<CommandViewModel> commands, bool p)
        {
            this.playList = playList;
            this.commands = commands;
            EnableDrop = p;
        }

        public WELVINIAFileGridViewModel(WELVINIAAudioSetting setting, ObservableCollection<CommandViewModel> commands, bool p)
        {
            this.setting = setting;
            this.commands = commands;
            EnableDrop = p;
        }

        public bool IsAllowDrag { get; set; }
        public ColumnConfig ColumnConfig { get; protected set; }
        public ColumnConfig ColumnDataGridConfig { get; protected set; }
        /// <summary>
        /// Starts at -1, the usual WPF selector value for no selected row.
        /// </summary>
        private int selectedIndexItem = -1;
        /// <summary>
        /// When Folder is set, each read builds a new collection from Folder.Children. It keeps
        /// only audio files whose path exists on disk and, among children sharing a name, only the
        /// first. Without a folder it returns the stored collection, created empty if needed.
        /// Either way the result is sorted by Name. Example: children a.wav, b.wav (missing on
        /// disk) and a second a.wav yield a list holding just the first a.wav.
        /// </summary>
        public virtual SortableObservableCollection<WELVINIAAudioFile> Files
        {
            get
            {
                if (Folder != null)
                {
                    files = new SortableObservableCollection<WELVINIAAudioFile>();
                    foreach (WELVINIAFolderItem item in Folder.Children)
                    {
                        if (item is WELVINIAAudioFile && System.IO.File.Exists(item.Path))
                        {
                            if (!files.Any(p => p.Name == item.Name))
                                files.Add((WELVINIAAudioFile)item);
                        }
                    }
                    files.Sort(p => p.Name);
                    return files;
                }
                if (files == null)
                    files = new SortableObservableCollection<WELVINIAAudioFile>();
                files.Sort(p => p.Name);
                return files;
            }
            set
            {
                // SetProperty stores the value and notifies the view. While Folder is set, the
                // getter ignores the stored value and rebuilds from the folder.
                SetProperty(ref files, value, "Files");
            }
        }
        protected SortableObservableCollection<WELVINIAAudioFile> files;
        ICommand shufferCommand;
        public ICommand ShufferCommand
        {
            get
            {
                if (shufferCommand == null)
                {
                    shufferCommand = new DelegateCommand((param) => { });
                }

                return shufferCommand;
            }
        }
        WELVINIAAudioFile selectedFile;
        public WELVINIAAudioFile SelectedFile
        {
            get { return selectedFile; }
            set
            {
                SetProperty(ref selectedFile, value, "SelectedFile");
            }
        }
        public int SelectedIndexItem
        {
            get { return selectedIndexItem; }
            set
            {
                SetProperty(ref selectedIndexItem, value, "SelectedIndexItem");
            }
        }
        private ObservableCollection<WELVINIAAudioFile> selectedFiles;
        public ObservableCollection<WELVINIAAudioFile> SelectedFiles
        {
            get { return selectedFiles; }
            set
            {
                SetProperty(ref selectedFiles, value, "SelectedFiles");
            }
        }
        /// <summary>
        /// Untyped list that starts as an empty ArrayList. The setter notifies the view, but
        /// changes made inside the list raise nothing here.
        /// </summary>
        private IList _selectedModels = new ArrayList();
        public IList TestSelected
        {
            get
            {
                return _selectedModels;
            }
            set
            {
                _selectedModels = value;
                OnPropertyChanged("TestSelected");
            }
        }
        ICommand doubleClickCommand;
        /// <summary>
        /// Calls the virtual DoubleClick, which is empty here. The command parameter is ignored and
        /// no can-execute predicate is supplied.
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get
            {
                if (doubleClickCommand == null)
                {
                    doubleClickCommand = new DelegateCommand(param => DoubleClick());
                }
                return doubleClickCommand;
            }
        }

        protected virtual void DoubleClick()
        {
        }

        /// <summary>
        /// Public field rather than a property, so it raises no change notification, and WPF data
        /// binding does not bind to fields.
        /// </summary>
        public ObservableCollection<WELVINIAAudioFile> SelectedItems;
        ObservableCollection<CommandViewModel> commands;
        /// <summary>
        /// Returns the list set by a constructor or the setter. Only when that is null does it
        /// build five default entries, all sharing FakeCommand. The setter raises no change
        /// notification.
        /// </summary>
        public virtual ObservableCollection<CommandViewModel> Commands
        {
            get
            {
                if (commands == null)
                {
                    commands = new ObservableCollection<CommandViewModel>();
                    commands.Add(new CommandViewModel("プロパティ", FakeCommand));
                    commands.Add(new CommandViewModel("トリミング", FakeCommand));
                    commands.Add(new CommandViewModel("削除", FakeCommand));
                    commands.Add(new CommandViewModel("ファイル名変更", FakeCommand));
                    commands.Add(new CommandViewModel("再生", FakeCommand));
                }
                return commands;
            }
            set
            {
                commands = value;
            }
        }
        ICommand deleteCommand;

        /// <summary>
        /// Enabled only while OnCancelDelete returns true, which it never does here. Deletion
        /// therefore stays disabled until a subclass overrides that predicate and DeleteHandler.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new DelegateCommand(param => DeleteHandler(), param => OnCancelDelete());
                }
                return deleteCommand;
            }
        }
        protected virtual bool OnCancelDelete()
        {
            return false;
        }
        protected virtual void DeleteHandler()
        {
        }
        ICommand previewDropCommand;

        public ICommand PreviewDropCommand
        {
            get
            {
                if (previewDropCommand == null)
                {
                    previewDropCommand = new DelegateCommand(param => PreviewDropHandler());
                }
                return previewDropCommand;
            }
        }
        void PreviewDropHandler()
        {
            WELVINIAAudioFile file = SelectedFile;
        }
        /// <summary>
        /// Defines three columns bound to Name, Duration and Size. Duration and size pass through
        /// converters for display, and only the name column gets a fixed width of 180. It is
        /// virtual so a derived grid can replace the layout, and it runs from the parameterless
        /// constructor.
        /// </summary>
        protected virtual void ConfigColumn()
        {
            ColumnConfig = new ColumnConfig(false, true)
            {
                Columns = new List<Column>
                {
                    new Column{Header = "ファイル名",BindingPath = "Name",Width = 180},
                    new Column{Header = "再生時間",BindingPath = "Duration", Converter = new AudioDurationConverter()},
                    new Column{Header = "サイズ",BindingPath = "Size", Converter = new FileSizeConverter()},
                }
            };
        }
        private ObservableCollection<WELVINIAAudioFile> listAudioFiles;
        /// <summary>
        /// Each read builds a new collection with at most the first two entries of Files, in name
        /// order because Files sorts before returning. With one file it holds one; with none it is
        /// empty.
        /// </summary>
        public ObservableCollection<WELVINIAAudioFile> ListAudioFiles
        {
            get
            {
                this.listAudioFiles = new ObservableCollection<WELVINIAAudioFile>();
                foreach (WELVINIAAudioFile audioFile in Files.Take(2))
                    this.listAudioFiles.Add(audioFile);
                return this.listAudioFiles;
            }
        }

        /// <summary>
        /// Left empty, so no drag-over feedback is computed here.
        /// </summary>
        void IDropTarget.DragOver(IDropInfo dropInfo)
        {
        }
        public bool EnableDrop { get; set; }
        /// <summary>
        /// Acts only when EnableDrop is true and the dropped data is a list. Every element is cast
        /// to WELVINIAAudioFile, so a list holding any other type throws an InvalidCastException.
        /// </summary>
        void IDropTarget.Drop(IDropInfo dropInfo)
        {
            if (EnableDrop == true)
            {
                if (dropInfo.Data != null)
                {
                    IList items = dropInfo.Data as IList;
                    if (items != null)
                    {
                        foreach (WELVINIAAudioFile item in items)
                        {
                            // An empty grid takes the item and copies its file into the default
                            // library folder.
                            if (this.Files.Count == 0)
                            {
                                this.Files.Add(item);
                                FileHandler.CopyFile(item.Path, FolderFactory.GetDefaultLibraryFolder().Path);
                            }
                            else if (this.Files[0] is DMRSDMessage)
                            {
                                // When the first entry is a DMRSDMessage, a drop fills slots
                                // instead of inserting. A position inside the list replaces that
                                // entry with a new message built from the dropped file and the
                                // index. Otherwise a message is appended with Files.Count + 1; for
                                // three entries and InsertIndex 5 that is 4. No file is copied on
                                // this path.
                                if (dropInfo.InsertIndex < this.Files.Count)
                                {
                                    this.Files[dropInfo.InsertIndex] = new DMRSDMessage(item, dropInfo.InsertIndex);
                                }
                                else
                                {
                                    this.Files.Add(new DMRSDMessage(item, this.Files.Count + 1));
                                }
                            }
                            else
                            {
                                // For ordinary audio lists, the file is inserted at the drop
                                // position, or appended when the position is at or past the end,
                                // and then copied into the default library folder. InsertIndex
                                // stays the same for every item in one drop, so several items
                                // inserted at one index end up in reverse order.
                                if (dropInfo.InsertIndex < this.Files.Count)
                                {
                                    this.Files.Insert(dropInfo.InsertIndex, item);
                                    FileHandler.CopyFile(item.Path, FolderFactory.GetDefaultLibraryFolder().Path);
                                }
                                else
                                {
                                    this.Files.Add(item);
                                    FileHandler.CopyFile(item.Path, FolderFactory.GetDefaultLibraryFolder().Path);
                                }
                            }
                        }
                    }
                }
            }
        }
        ICommand insertCommand;

        /// <summary>
        /// Uses OnCancelDelete as its can-execute predicate, the same one as the delete command, so
        /// overriding it to enable delete also enables insert.
        /// </summary>
        public ICommand InsertCommand
        {
            get
            {
                if (insertCommand == null)
                {
                    insertCommand = new DelegateCommand(param => OnInsertItem(), param => OnCancelDelete());
                }
                return insertCommand;
            }
        }
        protected virtual void OnInsertItem()
        {
        }

        #region Play Command
        ICommand playCommand;

        public ICommand PlayCommand
        {
            get
            {
                if (playCommand == null)
                {
                    playCommand = new DelegateCommand(param => OnPlayHandler(),
                                                                        param => CanDoActionPlay());
                }
                return playCommand;
            }
        }

        /// <summary>
        /// Unlike the workspace base, play is disabled here by default. A subclass must override
        /// both this and OnPlayHandler.
        /// </summary>
        protected virtual bool CanDoActionPlay()
        {
            return false;
        }
        protected virtual void OnPlayHandler()
        {
        }

        #endregion

        #region Refresh Command

        ICommand refreshCommand;
        /// <summary>
        /// Has no can-execute predicate and does nothing except raise Refresh. With no subscribers,
        /// executing it has no effect.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                if (refreshCommand == null)
                {
                    refreshCommand = new DelegateCommand(param => OnRefreshCommand());
                }
                return refreshCommand;
            }
        }

        void OnRefreshCommand()
        {
            if (Refresh != null)
                Refresh(null, null);
        }

        #endregion



    }
}
