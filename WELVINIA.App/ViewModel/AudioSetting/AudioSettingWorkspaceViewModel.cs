/*
 * Serves as the abstract base for audio-setting workspace view models. It exposes commands that
 * the view binds to, each built on first read as a DelegateCommand. Each command's execute
 * delegate calls an overridable hook and its can-execute delegate calls a matching CanDoAction
 * predicate. By default the hooks do nothing and every virtual predicate except play returns
 * false, so a derived class turns on an action by overriding both its predicate and its hook. Add
 * is the exception: its predicate is abstract, so each subclass must decide when adding is
 * allowed.
 */
using WELVINIA.App.Model.AudioSetting;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.MVVM.Interactivity;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.AudioSetting
{
    public abstract class AudioSettingWorkspaceViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Protected fields for subclasses. The Commands and CommandContextMenus auto-properties
        /// below keep their own storage and do not read or write these fields.
        /// </summary>
        protected ObservableCollection<CommandViewModel> commands;
        protected ObservableCollection<CommandViewModel> commandContextMenus;
        private ICommand playAudioFileCommand;
        protected abstract bool CanDoAction();
        protected abstract bool CanDoActionAdd();
        /// <summary>
        /// The audio setting model the workspace works on. Nothing in this class assigns it, so it
        /// stays null until a caller or subclass sets it.
        /// </summary>
        public WELVINIAAudioSettingModel Setting { get; set; }
        public virtual ObservableCollection<CommandViewModel> Commands
        {
            get;
            set;
        }
        public virtual ObservableCollection<CommandViewModel> CommandContextMenus
        {
            get;
            set;
        }
        /// <summary>
        /// Created once on first read and cached, so every binding sees the same command instance.
        /// The parameter is ignored, and the command is enabled only while CanDoActionPlay returns
        /// true.
        /// </summary>
        protected ICommand PlayAudioFileCommand
        {
            get
            {
                if (playAudioFileCommand == null)
                {
                    playAudioFileCommand = new DelegateCommand(param => ExecutePlayAudioFile(),
                                                                        param => CanDoActionPlay());
                }
                return playAudioFileCommand;
            }
 
        }
        protected virtual bool CanDoActionClear()
        {
            return false;
        }
        protected virtual bool CanDoActionExport()
        {
            return false;
        }
        /// <summary>
        /// Play is the only action enabled by default. The other virtual predicates here return
        /// false until overridden.
        /// </summary>
        protected virtual bool CanDoActionPlay()
        {
            return true;
        }
        protected virtual bool CanDoActionRename()
        {
            return false;
        }
        protected virtual bool CanDoActionDelete()
        {
            return false;
        }
        protected virtual bool CanDoActionTrim()
        {
            return false;
        }
        protected virtual bool CanDoActionProperty()
        {
            return false;
        }

        protected virtual bool CanDoActionSelectAll()
        {
            return false;
        }
        /// <summary>
        /// Empty hook, so the play command does nothing until a subclass overrides this, even
        /// though play is enabled by default.
        /// </summary>
        protected virtual void ExecutePlayAudioFile()
        {
        }

        #region Add Command

        private ICommand addCommand;

        /// <summary>
        /// Forwards the view's command parameter to OnAddToGrid. Enablement comes from the abstract
        /// CanDoActionAdd, so every concrete subclass decides when adding is allowed.
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                if (addCommand == null)
                {
                    addCommand = new DelegateCommand(param => OnAddToGrid(param),
                                                                        param => CanDoActionAdd());
                }
                return addCommand;
            }

        }

        #endregion

        #region Rename Command

        private ICommand renameCommand;

        public ICommand RenameCommand
        {
            get
            {
                if (renameCommand == null)
                {
                    renameCommand = new DelegateCommand(param => OnRenameItem(),
                                                                        param => CanDoActionRename());
                }
                return renameCommand;
            }

        }

        #endregion

        #region Delete Command

        private ICommand deleteCommand;

        /// <summary>
        /// Like add, this passes the view's parameter on, here to OnDeleteItem. The play, rename,
        /// trim, clear, export and property commands drop it.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new DelegateCommand(param => OnDeleteItem(param),
                                                                        param => CanDoActionDelete());
                }
                return deleteCommand;
            }
        }

        #endregion

        #region Drop behavior Command

        private ICommand dropBehaviourCommand;

        /// <summary>
        /// Built without a can-execute delegate, so no CanDoAction predicate gates it. The
        /// parameter is dropped and OnDropItem receives nothing about the drop.
        /// </summary>
        public ICommand DropBehaviourCommand
        {
            get
            {
                if (dropBehaviourCommand == null)
                {
                    dropBehaviourCommand = new DelegateCommand(param => OnDropItem());
                }
                return dropBehaviourCommand;
            }
        }

        #endregion

        #region Trim Command

        private ICommand trimCommand;

        protected ICommand TrimCommand
        {
            get
            {
                if (trimCommand == null)
                {
                    trimCommand = new DelegateCommand(param => ExecuteTrimAudioFile(),
                                                                        param => CanDoActionTrim());
                }
                return trimCommand;
            }

        }

        #endregion

        #region Clear Command

        private ICommand clearCommand;

        protected ICommand ClearCommand
        {
            get
            {
                if (clearCommand == null)
                {
                    clearCommand = new DelegateCommand(param => OnClearFiles(),
                                                                        param => CanDoActionClear());
                }
                return clearCommand;
            }
        }

        #endregion

        /// <summary>
        /// Empty hooks for clear, trim, drop, delete, rename and add. Each command above calls one
        /// of them, so overriding a hook changes behaviour without touching the command wiring.
        /// </summary>
        protected virtual void OnClearFiles()
        {
        }
        protected virtual void ExecuteTrimAudioFile() { }

        protected virtual void OnDropItem()
        {
        }

        protected virtual void OnDeleteItem(object param)
        {
        }

        protected virtual void OnRenameItem()
        {
        }

        protected virtual void OnAddToGrid(object param)
        {
        }

        #region Export Command

        private ICommand exportCommand;

        protected ICommand ExportCommand
        {
            get
            {
                if (exportCommand == null)
                {
                    exportCommand = new DelegateCommand(param => OnExportSetting(),
                                                                        param => CanDoActionExport());
                }
                return exportCommand;
            }
        }

        #endregion

        protected virtual void OnExportSetting()
        {
        }

        #region Property Command

        private ICommand propertyCommand;

        protected ICommand PropertyCommand
        {
            get
            {
                if (propertyCommand == null)
                {
                    propertyCommand = new DelegateCommand(param => OnPropertyFile(),
                                                                        param => CanDoActionProperty());
                }
                return propertyCommand;
            }
        }

        #endregion

        protected virtual void OnPropertyFile()
        {
        }

        #region Confirm Delete

        /// <summary>
        /// Interaction requests a subclass can raise to ask the view for a confirmation or to show
        /// a notification. Nothing here creates them, so both are null until assigned.
        /// </summary>
        public InteractionRequest<IConfirmation> Confirmation { get; set; }
 
        #endregion 
        #region Notification

        public InteractionRequest<INotification> Notification { get; set; }

        #endregion

        #region SelectAll Command

        private ICommand selectAllCommand;

        /// <summary>
        /// Public, unlike the play, trim, clear, export and property commands, which are protected
        /// and reachable only from subclasses.
        /// </summary>
        public ICommand SelectAllCommand
        {
            get
            {
                if (selectAllCommand == null)
                {
                    selectAllCommand = new DelegateCommand(param => OnSelectAllItem(), param => CanDoActionSelectAll());
                }
                return selectAllCommand;
            }
        }
        /// <summary>
        /// Public and virtual with an empty body. The select-all command is enabled only while
        /// CanDoActionSelectAll, which is false by default, returns true.
        /// </summary>
        public virtual void OnSelectAllItem()
        {
            
        }

        #endregion
    }

}
