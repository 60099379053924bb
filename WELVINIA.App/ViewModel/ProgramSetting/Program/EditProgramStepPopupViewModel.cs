/*
 * Drives a popup that adds, changes or deletes one timed step on a timeline row, and checks the
 * entered times against the row's other steps. The constructor fills the two time editors from the
 * clicked block. For an edit it does this by selecting that block or its parent; for an add it
 * copies the clicked slot's times. Add, Update and Validate build a probe block from the row owner
 * with the edited times and run VerifyBlockOverride against Blocks and the row's change time. Only
 * after that do they report through BlockUpdated, which OnBlockUpdate follows by re-sorting Blocks
 * and sending the step's index as "FocusIndex". isOneShotPlay is shared state: the constructor
 * sets it, every GetHourInDay call rewrites it, and VerifyBlockOverride reads it, so times must be
 * read before checking.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.Behavior;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.App.Services;
using WELVINIA.Framework.Domain.ProgramSetting;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.MVVM.Interactivity;
using WELVINIA.Infrastructure.MVVM.Messaging;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Controls.ZendeBex;

namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    /// <summary>
    /// View model for AddEdit Program Step popup
    /// </summary>
    public class EditProgramStepPopupViewModel : ViewModelBase, INotification
    {

        /// <summary>
        /// Gets or sets the notification.
        /// </summary>
        /// <value>The notification.</value>
        public InteractionRequest<INotification> Notification { get; private set; }

        #region constant

        /// <summary>
        /// Device ID
        /// </summary>
        Device device = DeviceFactory.CreateDevice();

        #endregion
        #region Owner

        /// <summary>
        /// The owner timeline row
        /// </summary>
        private readonly TimelineRowViewModel Owner;

        #endregion
        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EditProgramStepPopupViewModel"/> class.
        /// </summary>
        /// <param name="par">The par.</param>
        /// <param name="owner"></param>
        /// <param name="isOneShotPlay"></param>
        public EditProgramStepPopupViewModel(TimelineBlockClickedParameter par, TimelineRowViewModel owner, bool isOneShotPlay = false)
        {
            // The raw clicked block is kept as object. Add copies its Name, and
            // VerifyBlockOverride tests its type, not the probe's, for the control-other and
            // play-audio rules.
            block = par.CurrentBlock;
            Notification = new InteractionRequest<INotification>();
            // This service backs the lazily loaded Volumes and AudioSourceDictionary, so it is
            // assigned before anything below can read either of them.
            service = TimelineServiceFactory.DefaultTimelineService();

            // Blocksの更新
            Blocks = new SortableObservableCollection<TimeBlockModel>(par.Blocks);
            // Sorting by Start here gives the same order that OnBlockUpdate restores after every
            // change, so the index it looks up matches this ordering.
            Blocks.Sort(p => p.Start);
            // Set before SelectedBlock so that a volume-control block selected below overwrites
            // this default of 1, while any other block leaves it at 1.
            SelectedVolume = 1;// Default

            // Owner must be assigned before anything touches EditRegions, because that getter
            // reads Owner.IsAllowAddPlayOneShot on first use. Both the SelectedBlock setter and
            // the Add branch below reach EditRegions.
            Owner = owner;

            // For any operator other than Add, the block is edited through SelectedBlock, whose
            // setter loads its times, volume and audio source into the editors. When the clicked
            // block has a Parent, the parent is selected instead.
            if (par.Operator != Operator.Add)
            {
                SelectedBlock =
                    ((TimeBlockModel)par.CurrentBlock).Parent != null
                    ? ((TimeBlockModel)par.CurrentBlock).Parent : (TimeBlockModel)par.CurrentBlock;
            }
            else
            {
                // In add mode nothing is selected, so CanUpdateOrDelete keeps Update and Delete
                // disabled and Icon returns the disabled image.
                SelectedBlock = null;
                
                // Seconds are dropped from the slot's start. For example, 10:25:40 becomes
                // TimeSpan(10, 25, 0), whose 37500 total seconds go to the HourInDay constructor.
                // A null start is passed through unchanged.
                if (((TimeBlockModel)par.CurrentBlock).Start != null)
                {
                    EditRegions[0].CurrentTime =
                        new HourInDay((int)(new TimeSpan(((TimeBlockModel)par.CurrentBlock).Start.Hours, ((TimeBlockModel)par.CurrentBlock).Start.Minutes, 0)).TotalSeconds);
                }
                else
                {
                    EditRegions[0].CurrentTime = ((TimeBlockModel)par.CurrentBlock).Start;
                }
                // The end is truncated the same way, so 11:59:59 gives 43140 seconds. A null end
                // is assigned as is.
                if (((TimeBlockModel)par.CurrentBlock).End != null)
                {
                    EditRegions[1].CurrentTime =
                        new HourInDay((int)(new TimeSpan(((TimeBlockModel)par.CurrentBlock).End.Hours, ((TimeBlockModel)par.CurrentBlock).End.Minutes, 0)).TotalSeconds);
                }
                else
                {
                    EditRegions[1].CurrentTime = ((TimeBlockModel)par.CurrentBlock).End;
                }
                // Only the add path takes the caller's one-shot flag; in edit mode it starts
                // false. Either way, the next GetHourInDay call overwrites it.
                this.isOneShotPlay = isOneShotPlay;
            }

            // This target ID is stamped on every block Add creates. Update leaves the selected
            // block's own ID untouched.
            targetId = ((TimeBlockModel)par.CurrentBlock).ControlTargetID;
        }

        #endregion

        #region IsOneShotSetting
        /// <summary>
        /// isOneShotPlay
        /// </summary>
        private bool isOneShotPlay;

        #endregion

        #region MaxBlock Sets
        /// <summary>
        /// Add refuses a new step once TotalBlockCurrentProgram has reached 999 and shows AL206.
        /// The count comes from outside through the public setter and is then moved by Add and
        /// Delete.
        /// </summary>
        private int maxBlock = 999;
        #endregion

        #region ControlTargetID
        /// <summary>
        /// The target identifier
        /// </summary>
        private int targetId;
        #endregion

        #region block

        /// <summary>
        /// The block
        /// </summary>
        private object block;

        #endregion

        /// <summary>
        /// Occurs when [block updated].
        /// </summary>
        public event EventHandler<TimelineBlockEventArg> BlockUpdated;

        /// <summary>
        /// Gets the name of the program.
        /// </summary>
        /// <value>The name of the program.</value>
        public string ProgramName
        {
            get
            {
                // Read from the owning row on every access, not cached.
                return Owner.DisplayName;
            }
        }

        #region Blocks
        /// <summary>
        /// The blocks
        /// </summary>
        private SortableObservableCollection<TimeBlockModel> blocks;

        /// <summary>
        /// Gets or sets the blocks.
        /// </summary>
        /// <value>The blocks.</value>
        public SortableObservableCollection<TimeBlockModel> Blocks
        {
            get { return blocks; }
            set { SetProperty(ref blocks, value, "Blocks"); }
        }

        #endregion

        #region StartHour

        /// <summary>
        /// The StartHour setter assigns the field directly rather than going through SetProperty as
        /// the other settable properties here do.
        /// </summary>
        private Dictionary<int, string> startHour;

        /// <summary>
        /// Gets or sets the start hour.
        /// </summary>
        /// <value>The start hour.</value>
        public Dictionary<int, string> StartHour
        {
            get { return startHour; }
            set { startHour = value; }
        }

        #endregion

        #region Icon

        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <value>The icon.</value>
        public override string Icon
        {
            get
            {
                // The image follows SelectedBlock, and the SelectedBlock setter raises "Icon" on
                // every assignment so a bound view can refresh it.
                return SelectedBlock != null
                           ? "/WELVINIA.App;component/Images/parts/icon_delete.png"
                           : "/WELVINIA.App;component/Images/parts/icon_delete_disable.png";
            }
        }

        #endregion

        #region SelectedBlock

        /// <summary>
        /// The selected block
        /// </summary>
        private TimeBlockModel selectedBlock;

        /// <summary>
        /// Gets or sets the selected block.
        /// </summary>
        /// <value>The selected block.</value>
        public TimeBlockModel SelectedBlock
        {
            get { return selectedBlock; }
            set
            {
                // Assigning null only refreshes Icon. The time editors, volume and audio selection
                // keep whatever they showed before.
                SetProperty(ref selectedBlock, value, "SelectedBlock");

                if (selectedBlock != null)
                {
                    // 開始時刻
                    EditRegions[0].CurrentTime = selectedBlock.Start;

                    //終了時刻
                    EditRegions[1].CurrentTime = selectedBlock.End;

                    // Setting for volume control
                    if (selectedBlock is TimelineBlockModelVolumeControl)
                    {
                        // Loads the stored volume, so later Update or OnBlockUpdate calls write
                        // back this value unless the user changes it.
                        SelectedVolume = ((TimelineBlockModelVolumeControl)selectedBlock).Volume;
                    }

                    // Setting AudioSource
                    if (selectedBlock is TimeBlockModelWithAudioSource)
                    {
                        // The block's source is mapped onto the service lists by type and Id, so
                        // the source and audio selectors show the matching entries.
                        AudioSource audioSource = ((TimeBlockModelWithAudioSource)selectedBlock).AudioSource;
                        SetCurrentAudioSouce(audioSource);
                    }
                }
                // Raised for every assignment, including null, because Icon depends on
                // SelectedBlock but is not set through SetProperty.
                OnPropertyChanged("Icon");
            }
        }

        #endregion

        #region TotalBlockCurrentProgram

        /// <summary>
        /// 現在のプログラムの総ブロック数
        /// </summary>
        public int TotalBlockCurrentProgram { get; set; }

        #endregion

        #region VisibleAudioSetting

        /// <summary>
        ///  音声設定
        ///  SimpleSDを除いた）すべての音源を選択できる
        /// </summary>
        public bool VisibleAudioSetting
        {
            get
            {
                // Audio settings show only for audio rows and control-other rows, and never when
                // the device ID is 2. VerifyBlockOverride demands a chosen audio source exactly
                // when this is true.
                if ((Owner is TimelineRowAudioViewModel && device.ID != 2)
                    || ((Owner is TimelineRowControlOtherWELVINIAViewModel) && device.ID != 2))
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region VisibleVolumeSetting

        /// <summary>
        /// Gets a value indicating whether [visible volume setting].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [visible volume setting]; otherwise, <c>false</c>.
        /// </value>
        public bool VisibleVolumeSetting
        {
            get
            {
                // True only for volume-control rows. Add and OnBlockUpdate still copy
                // SelectedVolume into any volume-control block regardless of this flag.
                if (Owner is TimelineRowVolumeControlViewModel)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion

        #region Volumes

        /// <summary>
        /// The volumes
        /// </summary>
        private Dictionary<int, string> volumes;

        /// <summary>
        /// Gets the volumes.
        /// </summary>
        /// <value>The volumes.</value>
        public Dictionary<int, string> Volumes
        {
            get
            {
                // Fetched from the service on first read and then reused for the life of the
                // popup.
                if (volumes == null)
                {
                    volumes = service.Volumes();
                }
                return volumes;
            }
        }

        #endregion

        #region SelectedVolume

        /// <summary>
        /// The selected volume
        /// </summary>
        private int selectedVolume;

        /// <summary>
        /// Gets or sets the selected volume.
        /// </summary>
        /// <value>The selected volume.</value>
        public int SelectedVolume
        {
            get { return selectedVolume; }
            set { SetProperty(ref selectedVolume, value, "SelectedVolume"); }
        }

        #endregion

        #region EditRegions

        /// <summary>
        /// The edit regions
        /// </summary>
        private ReadOnlyCollection<DateTimeViewModel> editRegions;

        /// <summary>
        /// Gets the hh mm ss edit regions.
        /// </summary>
        /// <value>The hh mm ss edit regions.</value>
        public ReadOnlyCollection<DateTimeViewModel> EditRegions
        {
            get
            {
                // Built once with index 0 as the start editor and index 1 as the end editor.
                // GetHourInDay, the constructor and the SelectedBlock setter all rely on these two
                // indexes.
                if (editRegions == null)
                {
                    List<DateTimeViewModel> list = new List<DateTimeViewModel>();
                    list.Add(
                        new DateTimeViewModel(false)
                        {
                            DisplayHeader = "開始時刻:"
                        });
                    // Only the end editor receives Owner.IsAllowAddPlayOneShot; the start editor
                    // is always constructed with false.
                    list.Add(
                        new DateTimeViewModel(Owner.IsAllowAddPlayOneShot)
                        {
                            DisplayHeader = "終了時刻:"
                        });
                    editRegions = new ReadOnlyCollection<DateTimeViewModel>(list);
                }
                return editRegions;
            }
        }

        #endregion

        #region Source

        /// <summary>
        /// The audio source dictionary
        /// </summary>
        Dictionary<Type, List<AudioSource>> audioSourceDictionary;

        /// <summary>
        /// Gets the audio source.
        /// </summary>
        /// <value>The audio source.</value>
        private Dictionary<Type, List<AudioSource>> AudioSourceDictionary
        {
            get
            {
                // Loaded once from the service. It is keyed by source type, the same Type values
                // that Sources offers and SelectedSource holds.
                if (audioSourceDictionary == null)
                {
                    audioSourceDictionary = service.GetAllAudioSources();
                }
                return audioSourceDictionary;
            }
        }
        #endregion

        #region Sources

        /// <summary>
        /// The sources
        /// </summary>
        private Dictionary<Type, string> sources = null;

        /// <summary>
        /// Gets the sources.
        /// </summary>
        /// <value>The sources.</value>
        public Dictionary<Type, string> Sources
        {
            get
            {
                // Built on first read only, so the device ID and Owner type at that moment fix the
                // choices. Device 0 always lists original, message and list sources. Device 1
                // lists original and SimpleSD for audio rows, and original, message and list for
                // control-other rows. Any other row or device ID gets an empty dictionary.
                if (sources == null)
                {
                    sources = new Dictionary<Type, string>();
                    switch (device.ID)
                    {
                        case 0:
                            {
                                sources.Add(typeof(OriginAudioSource),
                                                    Resources.OriginalSource);
                                sources.Add(typeof(MessageAudioSource),
                                                    Resources.MessageSource);
                                sources.Add(typeof(ListAudioSource),
                                                    Resources.ListSource);
                                break;
                            }
                        case 1:
                            {
                                if (Owner is TimelineRowAudioViewModel)
                                {
                                    sources.Add(typeof(OriginAudioSource),
                                                        Resources.OriginalSource);
                                    sources.Add(typeof(SimpleSDAudioSource),
                                                Resources.SimpleSD);
                                }
                                else if (Owner is TimelineRowControlOtherWELVINIAViewModel)
                                {
                                    sources.Add(typeof(OriginAudioSource),
                                                        Resources.OriginalSource);
                                    sources.Add(typeof(MessageAudioSource),
                                                                Resources.MessageSource);
                                    sources.Add(typeof(ListAudioSource),
                                                        Resources.ListSource);
                                }
                                break;
                            }
                    }
                }
                return sources;
            }
        }

        #endregion

        #region SelectedSource

        /// <summary>
        /// The selected source
        /// </summary>
        private Type selectedSource;

        /// <summary>
        /// Gets or sets the selected source.
        /// </summary>
        /// <value>The selected source.</value>
        public Type SelectedSource
        {
            get { return selectedSource; }
            set
            {
                // The set of selectable audio sources depends on this type, so "AudioSources" is
                // raised right after. SelectedAudioSource is not cleared here and may still hold
                // an entry of the previous type.
                SetProperty(ref selectedSource, value, "SelectedSource");
                OnPropertyChanged("AudioSources");
            }
        }
        #endregion

        #region AudioSources

        /// <summary>
        /// The audio source
        /// </summary>
        private List<AudioSource> audioSource;

        /// <summary>
        /// Gets the audio sources.
        /// </summary>
        /// <value>The audio sources.</value>
        public List<AudioSource> AudioSources
        {
            get
            {
                // Recomputed on every read. With a type that is not a key of
                // AudioSourceDictionary, the Dictionary indexer throws KeyNotFoundException. The
                // field only mirrors the last result.
                return audioSource = SelectedSource != null ?
                                    AudioSourceDictionary[selectedSource] : null;
            }
        }

        #endregion

        #region SelectedAudioSource

        /// <summary>
        /// The selected audio source
        /// </summary>
        private AudioSource selectedAudioSource;

        /// <summary>
        /// Gets or sets the selected audio source.
        /// </summary>
        /// <value>The selected audio source.</value>
        public AudioSource SelectedAudioSource
        {
            get { return selectedAudioSource; }
            set
            {
                // Also raises "AudisourceName" for bindings that use that name.
                SetProperty(ref selectedAudioSource, value, "SelectedAudioSource");
                OnPropertyChanged("AudisourceName");
            }
        }

        #endregion

        #region CreateOperationCommandList

        /// <summary>
        /// Creates the operation command list.
        /// </summary>
        /// <returns>The operation commands.</returns>
        private List<CommandViewModel> CreateOperationCommandList()
        {
            // Builds three labeled commands for Add, Update and Delete, with Update and Delete
            // sharing CanUpdateOrDelete. The delete entry receives Icon's value at the moment of
            // building, so later selection changes do not alter the image passed here.
            return new List<CommandViewModel>
                {
                    new CommandViewModel("追加", new DelegateCommand(param => { Add(); })),
                    new CommandViewModel("変更", new DelegateCommand(param => { Update(); }, param => CanUpdateOrDelete())),
                    new CommandViewModel("削除", new DelegateCommand(param => { Delete(); }, param => CanUpdateOrDelete()), null, Icon)
                };
        }

        #endregion

        #region AddCommand

        /// <summary>
        /// The add command
        /// </summary>
        private ICommand addCommand;

        /// <summary>
        /// Gets the add command.
        /// </summary>
        /// <value>The add command.</value>
        public ICommand AddCommand
        {
            get
            {
                {
                    // Add has no can-execute guard; its validation and the block-count limit run
                    // inside Add itself.
                    if (addCommand == null)
                        addCommand = new DelegateCommand(param => { Add(); });
                    return addCommand;
                }
            }
        }

        #endregion

        #region EditCommand

        /// <summary>
        /// The edit command
        /// </summary>
        private ICommand editCommand;

        /// <summary>
        /// Gets the edit command.
        /// </summary>
        /// <value>The edit command.</value>
        public ICommand EditCommand
        {
            get
            {
                // Created on first read and enabled only while a block is selected.
                return editCommand ?? (editCommand = new DelegateCommand(param => { Update(); }, param => CanUpdateOrDelete()));
            }
        }

        #endregion

        #region DeleteCommand

        /// <summary>
        /// The delete command
        /// </summary>
        private ICommand deleteCommand;

        /// <summary>
        /// Gets the delete command.
        /// </summary>
        /// <value>The delete command.</value>
        public ICommand DeleteCommand
        {
            get
            {
                // Shares the same selection guard as EditCommand.
                return deleteCommand ?? (deleteCommand = new DelegateCommand(param => { Delete(); }, param => CanUpdateOrDelete()));
            }
        }

        #endregion
        
        #region Delete

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        private void Delete()
        {
            // Deletion proceeds only on Yes; any other answer leaves the row and the count
            // unchanged.
            WELVINIAMessageBoxResult dialogResult = CustomMessageBox.ShowDialogConfirm(Resources.ConfirmDeleteSteps, WELVINIAMessageBoxButton.YesNo);
            if (dialogResult == WELVINIAMessageBoxResult.Yes)
            {
                var @operator = Operator.Delete;
                // The deletion goes out through BlockUpdated. SelectedBlock is not cleared
                // afterwards, so Update and Delete stay enabled for the same block.
                OnBlockUpdate(SelectedBlock, @operator);
                // Keeps the running count in step, so Add's comparison against maxBlock still
                // holds after deletions.
                TotalBlockCurrentProgram -= 1;
            }
        }

        #endregion

        #region CanUpdateOrDelete

        /// <summary>
        /// Determines whether this instance [can update or delete].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance [can update or delete]; otherwise, <c>false</c>.
        /// </returns>
        private bool CanUpdateOrDelete()
        {
            // The single condition behind both the change and delete commands.
            return (SelectedBlock != null);
        }

        #endregion

        #region Add

        /// <summary>
        /// Adds this instance.
        /// </summary>
        private void Add()
        {
            // Any exception is logged with the class name and message, then rethrown to the
            // caller.
            try
            {
                // Start is read before end. Each read rewrites isOneShotPlay, so the end editor's
                // "--" state is what VerifyBlockOverride sees.
                HourInDay start = GetHourInDay(0);
                HourInDay end = GetHourInDay(1);

                // The probe comes from the row owner, so it has the row's concrete block type; the
                // type checks below and in VerifyBlockOverride depend on that.
                TimeBlockModel currentBlock = Owner.CreateDefaultBlockModel(true);

                currentBlock.ControlTargetID = targetId;
                currentBlock.Start = start;
                currentBlock.End = end;

                if (block != null)
                {
                    // The new step inherits the clicked block's Name.
                    currentBlock.Name = ((TimeBlockModel)this.block).Name;
                }
                // Time and overlap checks run before the count limit, so an invalid step reports
                // its time error even when the row is full.
                if (VerifyBlockOverride(currentBlock))
                {
                    return;
                }
                
                if (TotalBlockCurrentProgram >= maxBlock)
                {
                    CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL206));
                    return;
                }
                
                // An audio source is attached only when one is chosen. When audio settings are
                // visible, VerifyBlockOverride has already rejected a missing choice.
                if (currentBlock is TimeBlockModelWithAudioSource && SelectedAudioSource != null)
                {
                    ((TimeBlockModelWithAudioSource)currentBlock).AudioSource = SelectedAudioSource;
                }

                if (currentBlock is TimelineBlockModelVolumeControl)
                {
                    ((TimelineBlockModelVolumeControl)currentBlock).Volume = SelectedVolume;
                }

                // Listeners hear of the new block first. Selecting it then reloads the editors
                // from its stored times and enables Update and Delete, and the count goes up last.
                OnBlockUpdate(currentBlock, Operator.Add);
                SelectedBlock = currentBlock;
                TotalBlockCurrentProgram += 1;
            }
            catch (Exception e)
            {
                Logger.WriteLogFile(MessageType.ERROR, GetType().Name, e.Message);
                throw;
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates this instance.
        /// </summary>
        private void Update()
        {
            // Both editors are read first, which also sets isOneShotPlay for the checks that
            // follow.
            HourInDay start = GetHourInDay(0);
            HourInDay end = GetHourInDay(1);
            // A throwaway probe carries the new times and the selected Id. VerifyBlockOverride
            // skips blocks with the probe's Id, so the selected step is not compared with itself.
            // The selected block changes only after the checks pass.
            TimeBlockModel currentBlock = Owner.CreateDefaultBlockModel(true);
            if (selectedBlock != null)
            {
                currentBlock.Start = start;
                currentBlock.End = end;
                currentBlock.Id = selectedBlock.Id;

                if (VerifyBlockOverride(currentBlock))
                {
                    return;
                }
                // Audio and volume are exclusive. When the block has an audio-source type but no
                // source is chosen, the volume-control test is still tried.
                if (selectedBlock is TimeBlockModelWithAudioSource && SelectedAudioSource != null)
                {
                    ((TimeBlockModelWithAudioSource)SelectedBlock).AudioSource = SelectedAudioSource;
                }
                else if (selectedBlock is TimelineBlockModelVolumeControl)
                {
                    ((TimelineBlockModelVolumeControl)SelectedBlock).Volume = SelectedVolume;
                }

                // Times are written into the selected block only now. OnBlockUpdate then rewrites
                // its volume from SelectedVolume again before raising Update.
                SelectedBlock.Start = start;
                SelectedBlock.End = end;
                OnBlockUpdate(SelectedBlock, Operator.Update);
            }
        }

        #endregion

        #region GetHourInDay

        /// <summary>
        /// Gets the hour in day.
        /// </summary>
        /// <returns></returns>
        private HourInDay GetHourInDay(int index)
        {
            int hours = 0;
            int minutes = 0;
            int seconds = 0;
            // All three parts of the editor must parse as integers, or null is returned.
            // VerifyBlockOverride reports a null start, or a null end outside one-shot mode, as
            // AL203.
            if (int.TryParse(EditRegions[index].SelectedHour, out hours) &&
                int.TryParse(EditRegions[index].SelectedMinute, out minutes) &&
                int.TryParse(EditRegions[index].SelectedSecond, out seconds))
            {
                // All three parts parsed as integers here, and a part containing "--" cannot
                // parse, so this assigns false to isOneShotPlay.
                this.isOneShotPlay = EditRegions[index].SelectedHour.Contains("--")
                                     && EditRegions[index].SelectedMinute.Contains("--")
                                     && EditRegions[index].SelectedSecond.Contains("--"); ;
                return new HourInDay
                    {
                        Hours = hours,
                        Minutes = minutes,
                        Seconds = seconds
                    };
            }
            // On a failed parse, the flag is true only when hour, minute and second all contain
            // "--". For example, "--","--","--" gives null with one-shot, while "10","--","00"
            // gives null without it.
            this.isOneShotPlay = EditRegions[index].SelectedHour.Contains("--")
                                     && EditRegions[index].SelectedMinute.Contains("--")
                                     && EditRegions[index].SelectedSecond.Contains("--"); ;
            return null;
        }

        #endregion

        #region OnBlockUpdate

        /// <summary>
        /// Called when [block update].
        /// </summary>
        /// <param name="block">The block.</param>
        /// <param name="op">The op.</param>
        private void OnBlockUpdate(TimeBlockModel block, Operator op)
        {
            // Starts at 0, so when Blocks is empty, "FocusIndex" is still sent with index 0.
            int index = 0;
            // Volume is stamped from SelectedVolume on every add, update and delete, before
            // listeners see the block.
            if (block is TimelineBlockModelVolumeControl)
            {
                ((TimelineBlockModelVolumeControl)block).Volume = SelectedVolume;
            }
            // Listeners run before the re-sort, so the sort and the index lookup see any change
            // they made to Blocks. This method never adds or removes the block itself.
            if (this.BlockUpdated != null)
            {
                this.BlockUpdated(this, new TimelineBlockEventArg(@op, block));
            }

            // コレクションの更新
            Blocks.Sort(p => p.Start);
            if (Blocks != null && Blocks.Count > 0)
            {
                // IndexOf returns -1 when the block is not in Blocks, and then no focus message is
                // sent.
                index = Blocks.IndexOf(block);
            }
            if (index >= 0)
            {
                // The index refers to the order just established by sorting on Start.
                Messenger.Default.Send(index, "FocusIndex");
            }
        }

        #endregion

        #region WindownClosing

        /// <summary>
        /// The windown closing
        /// </summary>
        private ICommand windownClosing;

        /// <summary>
        /// Gets the windown closing.
        /// </summary>
        /// <value>The windown closing.</value>
        public ICommand WindownClosing
        {
            get
            {
                {
                    if (windownClosing == null)
                        windownClosing = new DelegateCommand(param => { Closing(); });
                    return windownClosing;
                }
            }
        }

        #endregion

        #region Closing

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Closing()
        {
            if (this.BlockUpdated != null)
            {
                // Close is raised even when nothing is selected, in which case the event carries a
                // null block.
                this.BlockUpdated(this, new TimelineBlockEventArg(Operator.Close, SelectedBlock));
            }
        }

        #endregion

        #region Validate

        /// <summary>
        /// Checks the entered start and end times against the other steps of the row.
        /// </summary>
        /// <returns>true when the entered step is valid</returns>
        public bool Validate()
        {
            // Runs the same checks as Add and Update with a throwaway probe. On failure a dialog
            // appears and isOneShotPlay is rewritten, but no block changes and no event fires.
            TimeBlockModel currentBlock = Owner.CreateDefaultBlockModel(true);
            currentBlock.Start = GetHourInDay(0);
            currentBlock.End = GetHourInDay(1);
            if (selectedBlock != null)
            {
                // In add mode the probe keeps its default Id, so only steps whose Id differs from
                // that default are compared.
                currentBlock.Id = selectedBlock.Id;
            }
            // VerifyBlockOverride returns true on a conflict, so the result is inverted: true
            // means the step is acceptable.
            return !VerifyBlockOverride(currentBlock);
        }

        #endregion

        #region Set Current AudioSouce

        /// <summary>
        /// Sets the current audio souce.
        /// </summary>
        /// <param name="audioSource">The audio source.</param>
        private void SetCurrentAudioSouce(AudioSource audioSource)
        {
            // A block without a source leaves the source and audio selectors as they were.
            if (audioSource == null)
            {
                return;
            }

            // Source
            SelectedSource = audioSource.GetType();

            // SelectedAudioSource
            foreach (AudioSource source in AudioSources)
            {
                // Matching by Id rather than by reference selects the entry from the service list
                // even when the block holds a different instance with the same Id. If nothing
                // matches, the previous SelectedAudioSource stays.
                if (source.Id == audioSource.Id)
                {
                    SelectedAudioSource = source;
                    break;
                }
            }
        }
        #endregion

        #region VerifyBlockOverride
        /// <summary>
        /// チェック時間範囲が存在するか
        /// </summary>
        /// <param name="currentBlock"></param>
        /// <returns></returns>
        private bool VerifyBlockOverride(TimeBlockModel currentBlock)
        {
            //※ 追加の場合、このチェックにおいて currentBlock = Selected Block のみとなってる。（Blocksは既存）
            //   更新の場合、このチェックにおいて currentBlock（チェック済み）とSelectedBlockは異なる。
            if ((currentBlock.Start == null || (currentBlock.End == null && !isOneShotPlay) )                
                     || (currentBlock.End != null 
                            && StartTimeTimelineRow.ChangeTime.ToSeconds() == 0                           
                                && HourInDay.OffsetAsSeconds(currentBlock.Start, currentBlock.End) > 0 
                                    && currentBlock.End.ToSeconds() > 0)
                     || (currentBlock.End != null
                            && StartTimeTimelineRow.ChangeTime.ToSeconds() > 0
                                && HourInDay.OffsetAsSeconds(currentBlock.Start, currentBlock.End) > 0
                                    && currentBlock.End.ToSeconds() > StartTimeTimelineRow.ChangeTime.ToSeconds()))
            {
                // Returns true, meaning rejected, and every rejection shows its error dialog
                // first. AL203 is shown when the start is missing, or the end is missing outside
                // one-shot mode. It is also shown when OffsetAsSeconds is positive and the end is
                // past 0 with a zero change time, or past the change time otherwise.
                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL203));
                return true;
            }
            if (!isOneShotPlay && 
                currentBlock.Start.ToSeconds() < StartTimeTimelineRow.ChangeTime.ToSeconds() &&
                StartTimeTimelineRow.ChangeTime.ToSeconds() < currentBlock.End.ToSeconds())
            {
                // AL201 covers a step that runs across the row's change time. For example, with a
                // change time of 05:00 (18000), a step from 04:00 to 06:00 gives 14400 < 18000 <
                // 21600. One-shot mode skips this check, which also avoids reading a null end.
                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL201));
                return true;
            }
            // When visible setting audio SelectedAudioSource is null
            if (VisibleAudioSetting && SelectedAudioSource == null)
            {
                // AL202: with audio settings visible, a step without a chosen audio source is
                // rejected.
                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL202));
                return true;
            }
            
            if (currentBlock.Start != null && currentBlock.End != null &&
                   currentBlock.Start.ToSeconds() ==
                   currentBlock.End.ToSeconds())
            {
                // To many block not allow
                if (currentBlock is TimeBlockModelPlayAudioSource)
                {
                    // Equal start and end marks an unlimited step. For a play-audio probe, only
                    // another registered step that has both times blocks it.
                    TimeBlockModel existedBlock =
                                Blocks.FirstOrDefault(
                                    p => p.Start != null
                                         && p.End != null
                                         && p.IsRegisterEvent
                                         && p.Id != currentBlock.Id);
                    // To many block not allow
                    if (existedBlock != null)
                    {
                        // Any such other step blocks the unlimited play-audio step.
                        CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL000));
                        return true;
                    }
                }
                else
                {
                    // To many block not allow
                    TimeBlockModel existedBlock =
                            Blocks.FirstOrDefault(
                                p => p.Start != null
                                     && p.IsRegisterEvent
                                     && p.Id != currentBlock.Id);

                    // To many block not allow
                    if (existedBlock != null)
                    {
                        // For other probe types, any other registered step with a start blocks it,
                        // including steps without an end. An unlimited step must therefore be the
                        // only registered step of the row.
                        CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL000));
                        return true;
                    }
                }
            }
            else
            {
                // The times are mapped onto one axis that begins at the change time, so steps
                // after midnight come after steps before it. In one-shot mode both values stay 0
                // and take the equal branch below.
                int blockStart1 = 0;
                int blockEnd1 = 0;
                const int DayAsSeconds = 86400;
                if (!isOneShotPlay)
                {
                    blockStart1 = currentBlock.Start.ToSeconds();
                    blockEnd1 = currentBlock.End.ToSeconds();
                }
                //Block running for 24 hours
                if (blockEnd1 == blockStart1)
                {
                    // Equal values are reached here only in one-shot mode: 0 and 0 become change
                    // time and change time plus 86400. With a change time of 05:00, that gives
                    // 18000 to 104400.
                    blockStart1 = blockStart1 + StartTimeTimelineRow.ChangeTime.ToSeconds();
                    blockEnd1 = blockEnd1 + StartTimeTimelineRow.ChangeTime.ToSeconds() + DayAsSeconds;
                }
                // Change start or stop to second day
                else if (blockStart1 <= StartTimeTimelineRow.ChangeTime.ToSeconds() &&
                         blockEnd1 <= StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    if (blockStart1 < blockEnd1)
                    {
                        // Both times at or before the change time with start before end: the whole
                        // step moves to the second day. With a change time of 05:00, 03:00–04:00
                        // becomes 97200–100800.
                        blockStart1 = blockStart1 + DayAsSeconds;
                        blockEnd1 = blockEnd1 + DayAsSeconds;
                    }
                    else
                    {
                        // Start after end, both at or before the change time: only the end moves.
                        // With a change time of 05:00, 04:00–03:00 becomes 14400–97200, which the
                        // AL201 check below then rejects.
                        blockEnd1 = blockEnd1 + DayAsSeconds;
                    }
                }
                else if (blockStart1 > StartTimeTimelineRow.ChangeTime.ToSeconds() &&
                         blockEnd1 <= StartTimeTimelineRow.ChangeTime.ToSeconds())
                {
                    // Starting after the change time and ending at or before it wraps past
                    // midnight. With a change time of 05:00, 23:00–02:00 becomes 82800–93600.
                    blockEnd1 = blockEnd1 + DayAsSeconds;
                }

                // The end time should not be less than or equal to the start
                if (blockStart1 >= blockEnd1)
                {
                    // With a change time of 00:00, 10:00–09:00 stays 36000 to 32400 and fails
                    // here.
                    CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL203));
                    return true;
                }
                if (blockStart1 < StartTimeTimelineRow.ChangeTime.ToSeconds() &&
                    StartTimeTimelineRow.ChangeTime.ToSeconds() < blockEnd1)
                {
                    // Repeats the crossing check on the shifted values. With a change time of
                    // 05:00, 02:00–23:00 is unchanged and spans 18000.
                    CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL201));
                    return true;
                }

                //無制限ブザー
                foreach (TimeBlockModel p in Blocks)
                {
                    // Searches for another step whose start equals its end, an unlimited step. The
                    // search does not depend on p, so it gives the same result on every pass.
                    var existedBlock =
                    Blocks.FirstOrDefault(
                        other =>
                        other.Id != currentBlock.Id && other.Start != null && other.End != null && other.Start.ToSeconds() == other.End.ToSeconds() );
                    // When everlasting buzzer is not exist to other
                    if (existedBlock != null && !(currentBlock is TimeBlockModelPlayAudioSource))
                    {
                        // Such a step blocks any probe that is not play-audio.
                        CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL000));

                        return true;
                    }

                    // Skips the probe's own Id, which in update mode is the selected step.
                    if (currentBlock.Id != p.Id)//ignore me
                    {
                        if (p.End != null)//if 他ステップ(開始・終）
                        {
                            if (!isOneShotPlay)
                            {
                                // The other step is shifted by the same rules, so both steps share
                                // one axis.
                                int blockStart2 = p.Start.ToSeconds();
                                int blockEnd2 = p.End.ToSeconds();
                                // Block running for 24 hours
                                if (blockEnd2 == blockStart2)
                                {
                                    blockStart2 = blockStart2 + StartTimeTimelineRow.ChangeTime.ToSeconds();
                                    blockEnd2 = blockEnd2 + StartTimeTimelineRow.ChangeTime.ToSeconds() + DayAsSeconds;
                                }
                                // Change start or stop to second day
                                // day 2
                                else if (blockStart2 <= StartTimeTimelineRow.ChangeTime.ToSeconds() &&
                                         blockEnd2 <= StartTimeTimelineRow.ChangeTime.ToSeconds())
                                {
                                    if (blockStart2 < blockEnd2)
                                    {
                                        blockStart2 = blockStart2 + DayAsSeconds;
                                        blockEnd2 = blockEnd2 + DayAsSeconds;
                                    }
                                    else
                                    {
                                        blockEnd2 = blockEnd2 + DayAsSeconds;
                                    }
                                }
                                else if (blockStart2 > StartTimeTimelineRow.ChangeTime.ToSeconds() &&
                                         blockEnd2 <= StartTimeTimelineRow.ChangeTime.ToSeconds())
                                {
                                    blockEnd2 = blockEnd2 + DayAsSeconds;
                                }

                                // An end of 0 seconds is counted as 86400, the end of the day.
                                if (blockEnd1 == 0)
                                {
                                    blockEnd1 = blockEnd1 + DayAsSeconds;
                                }
                                if (blockEnd2 == 0)
                                {
                                    blockEnd2 = blockEnd2 + DayAsSeconds;
                                }
                                

                                // A conflict is containment, a start inside the other step, an end
                                // inside it, or another step spanning 86400. For example,
                                // 10:00–12:00 against 11:00–13:00 conflicts because 43200 lies in
                                // (39600, 46800]. Touching steps such as 10:00–12:00 and
                                // 12:00–13:00 pass.
                                if (!((blockStart1 <= blockStart2 && blockEnd1 >= blockEnd2) ||
                                       (blockStart1 >= blockStart2 && blockStart1 < blockEnd2) ||
                                       (blockEnd1 <= blockEnd2 && blockEnd1 > blockStart2)||(blockEnd2-blockStart2==DayAsSeconds)))
                                {
                                    continue;
                                }
                                // When everlasting buzzer is not exist to other
                                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL000));
                                return true;
                            }

                            //Exits step end time hour is 00:00 in timelinerow simple SD block
                            if (block is TimeBlockModelControlOtherWELVINIA
                                && isOneShotPlay
                                && currentBlock.Start.ToSeconds() >= p.Start.ToSeconds()
                                && currentBlock.Start.ToSeconds() <= p.End.ToSeconds())
                            {
                                // In one-shot mode, when the clicked block is control-other, a
                                // start inside another step's unshifted start and end range, ends
                                // included, is rejected.
                                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL000));
                                return true;
                              }
                            
                            // Other steps that have an end are fully handled above; steps without
                            // an end fall through to the checks below.
                            continue;

                        }

                        //if 他ステップ(無制限ブザー）
                        if (!isOneShotPlay)
                        {
                            if (block is TimeBlockModelPlayAudioSource)
                            {
                              //need to avoid when playaudio, can give oneshot play for same/different time.
                              if (p.End != null && p.Start.ToSeconds() >= currentBlock.Start.ToSeconds() && 
                                  p.Start.ToSeconds() <= currentBlock.End.ToSeconds())
                              {
                                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL000));
                                return true;
                              }
                            }
                            else
                            {
                                // For a probe that is not play-audio, a step without an end is
                                // rejected when its start lies in the probe's unshifted range,
                                // ends included. For example, a probe from 10:00 to 12:00
                                // conflicts with a step starting at 12:00.
                                if (p.Start.ToSeconds() >= currentBlock.Start.ToSeconds() &&
                                 p.Start.ToSeconds() <= currentBlock.End.ToSeconds())
                            {
                                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL000));
                                return true;
                            }
                            }
                        }
                        else
                        {
                            // In one-shot mode, the probe is rejected when its start and the other
                            // step's start compare equal with ==.
                            if (p.Start == currentBlock.Start)
                            {
                                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.AL000));
                                return true;
                            }
                        }
                    }
                }
            }
            // Reaching here means every check passed, so false reports no conflict.
            return false;
        }
        #endregion
        #region title

        /// <summary>
        /// The title
        /// </summary>
        private string title;

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title
        {
            get { return title; }
            // Changes go through SetProperty.
            set { SetProperty(ref title, value, "Title"); }
        }

        #endregion

        #region Content

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>The content.</value>
        public object Content { get; set; }

        #endregion
        #region IsShowName

        /// <summary>
        /// Gets a value indicating whether this instance is show name.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is show name; otherwise, <c>false</c>.
        /// </value>
        public bool IsShowName
        {
            get
            {
                // True only for audio rows; every other row type hides the name.
                if (!(Owner is TimelineRowAudioViewModel))
                    return false;
                return true;
            }
        }

        #endregion
        #region Services

        /// <summary>
        /// The _service
        /// </summary>
        private ITimelineService service;

        #endregion
    }
}
