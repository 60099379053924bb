/*
 * Drives the program timeline editor: it holds the programs whose ID is positive, and selecting
 * one splits that program's settings by type into four timeline grids for audio playback, external
 * output, volume and control of another device. The grids are built lazily on first access to
 * WorkGrids and report mouse, selection and block-count events back here, where they are routed to
 * the single ActiveRow. Commands open modal dialogs for copying a program, listing all programs
 * and changing the start time; a copy reselects a program, which repopulates the grids. Audio
 * source names and durations held by the timeline service are filled from an audio setting or
 * cleared, matched by position or by ID depending on the device type.
 */
using WELVINIA.App.Services;
using WELVINIA.App.View.ProgramSetting.Program;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.MVVM.Interactivity;
using System.Threading;
using System.Windows;
using System.Windows.Input;


namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    public class EditProgramViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Created once per view model; its concrete type decides which audio sources
        /// GenerateAudioSetting and GenerateNewAudioSetting update.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();
        /// <summary>
        /// Starting value only: both constructors set Duration to 15, and the Duration setter then
        /// replaces this with 15.
        /// </summary>
        private int maxValueScrollBar =240;
        /// <summary>
        /// Constructor
        /// </summary>
        public EditProgramViewModel()
        {
            // Parameterless construction leaves father null, so Programs stays null until Init
            // assigns it, and grids start at hour 0.
            ListAllProgramRequest = new InteractionRequest<INotification>();
            CopyProgramToRequest = new InteractionRequest<INotification>();
            ChangeTimeRequest = new InteractionRequest<INotification>();
            IsProgramSettingView = true;

            service = TimelineServiceFactory.DefaultTimelineService();
            Duration = 15;

            // Ends false, so grids built after this point get IsProgramSettingView false.
            IsProgramSettingView = false;
        }

        private ProgramSettingViewModel father;
        /// <summary>
        /// Used for the program setting tab; the parent is kept so Programs, the grids' start time
        /// and OnChangeTime can read its setting.
        /// </summary>
        public EditProgramViewModel(ProgramSettingViewModel father)
        {
            IsProgramSettingView = true;
            this.father = father;
            service = TimelineServiceFactory.DefaultTimelineService();
            Duration = 15;

            // Order matters: IsProgramSettingView and father must be set first, because the
            // SelectedProgram setter runs PopulateSetting, which builds WorkGrids and copies both
            // into every grid. Programs[0] needs at least one program with a positive ID,
            // otherwise the indexer throws.
            SelectedProgram = Programs[0];

            ListAllProgramRequest = new InteractionRequest<INotification>();
            CopyProgramToRequest = new InteractionRequest<INotification>();
            ChangeTimeRequest = new InteractionRequest<INotification>();
            ShowFormRequest = new InteractionRequest<INotification>();
        }
        #region Properties

        public override string DisplayName
        {
            get { return Resources.Program; }
        }

        private bool isProgramSettingView ;
        public bool IsProgramSettingView
        {
            set
            {
                SetProperty(ref isProgramSettingView, value, "IsProgramSettingView");
            }
            get
            {
                return this.isProgramSettingView;
            }
        }
        private int duration;

        public int Duration
        {
            get { return duration; }
            private set
            {
                SetProperty(ref duration, value, "Duration");

                // Maps minutes per step to a scroll range: 60 gives 5, 30 gives 10, 15 gives 15
                // and 5 gives 20. Any other value keeps the previous MaxValueScrollBar.
                switch (this.duration)
                {
                    case 60:
                        MaxValueScrollBar = 5;
                        break;
                    case 30:
                        MaxValueScrollBar = 10;
                        break;
                    case 15:
                        MaxValueScrollBar = 15;
                        break;
                    case 5:
                        MaxValueScrollBar = 20;
                        break;
                    default:
                        break;
                }
            }
        }

        public override string Icon
        {
            get { return "/WELVINIA.App;component/Images/TabControl/icon_program.png"; }
        }

        private HourInDay startTime;
        public HourInDay StartTime
        {
            get { return startTime; }
            private set { startTime = value; }
        }

        private bool isMouseLeftPress;
        public bool IsMouseLeftPress
        {
            set
            {
                SetProperty(ref isMouseLeftPress, value, "IsMouseLeftPress");
                // Write-only; forwards the button state to each grid once WorkGrids exists,
                // without forcing the grids to be built.
                if (workGrids != null)
                {
                    foreach (var item in workGrids)
                    {
                        item.IsMouseLeftPress = value;
                    }
                }
            }
            
        }

        // set max value ScrollBar
        public int MaxValueScrollBar
        {
            set
            {
                SetProperty(ref maxValueScrollBar, value, "MaxValueScrollBar");
            }
            get
            {
                return maxValueScrollBar;
            }
        }

        private ObservableCollection<WELVINIAProgram> programs;
        public ObservableCollection<WELVINIAProgram> Programs
        {
            get
            {
                if (programs == null)
                {
                    if (father != null)
                    {
                        // Built on first read from the parent's programs, keeping only those whose
                        // ID converts to a number above zero; without a parent it stays null.
                        programs = new ObservableCollection<WELVINIAProgram>(father.ProgramSetting.Setting.Programs.Where(p => Convert.ToInt32(p.ID) > 0).ToList());
                    }
                }
                return programs;
            }
            set
            {
                // Assigned lists get the same positive-ID filter and are wrapped in a new
                // collection, so later additions to the source list do not appear here; null
                // clears it.
                SetProperty(ref programs, value == null ? null : new ObservableCollection<WELVINIAProgram>(value.Where(p => Convert.ToInt32(p.ID) > 0).ToList()), "Programs");
            }
        }

        private WELVINIAProgram selectedProgram;
        public WELVINIAProgram SelectedProgram
        {
            get
            {
                return selectedProgram;
            }
            set
            {
                SetProperty(ref selectedProgram, value, "SelectedProgram");
                // Every selection, including the one made after a copy, reloads the grids from
                // that program's settings.
                PopulateSetting();
            }
        }

        public void MouseUpOutSide(Point p)
        {
            // Lets the view pass a mouse release outside the timeline form to the active row.
            if (ActiveRow != null)
                ActiveRow.MouseUpOutSideForm(p);
        }

        /// <summary>
        /// The one row that receives forwarded mouse events and block counts; GridRowSelected keeps
        /// it in step with the selection.
        /// </summary>
        public TimelineRowViewModel ActiveRow { get; set; }
        private ObservableCollection<TimelineGridViewModel> workGrids;

        public ObservableCollection<TimelineGridViewModel> WorkGrids
        {
            get
            {
                if (workGrids == null)
                {
                    workGrids = new ObservableCollection<TimelineGridViewModel>();
                    // Built once as four grids in a fixed order, and PopulateSetting and
                    // Loadsystemsetting rely on these indexes: 0 audio playback, 1 external
                    // output, 2 volume, 3 other device.
                    for (int i = 0; i < 4; i++)
                    {
                        TimelineGridViewModel item = null;
                        switch (i)
                        {
                            case 0:
                                item = new TimelineGridPlayAudioSourceViewModel();
                                break;
                            case 1:
                                item = new TimelineGridControlExternalOutputViewModel();
                                break;
                            case 2:
                                item = new TimelineGridVolumeControlViewModel();
                                break;
                            case 3:
                                item = new TimelineGridControlOtherWELVINIAViewModel();
                                break;
                            default:
                                throw new ArgumentOutOfRangeException(".....");
                        }
                        // Each grid reports back through these handlers, which forward the events
                        // to ActiveRow.
                        item.RowSelected += GridRowSelected;
                        item.MouseUpOutsideRow += grid_MouseUpOutsideRow;
                        item.MouseMoveOutSideRow += grid_MouseMoveOutSideRow;
                        item.MouseMoveOutScrollBar += grid_MouseMoveOutScrollBar;
                        item.GetTotalBlocks += grid_GetTotalBlocks;
                        // Without a parent the timeline starts at hour 0; otherwise it starts at
                        // the setting's program change time.
                        if (father == null)
                        {
                            item.StartTime = new HourInDay(0);
                        }
                        else
                        {
                            item.StartTime = father.ProgramSetting.Setting.ProgramChangeTime;
                        }
                        

                        // Copied at build time, so later changes to IsProgramSettingView do not
                        // reach grids that already exist.
                        item.IsProgramSettingView = IsProgramSettingView;
                        workGrids.Add(item);
                    }

                    // The first row of the audio playback grid starts active so that mouse and
                    // block events have a target.
                    workGrids[0].Rows[0].IsActive = true;
                    ActiveRow = workGrids[0].Rows[0];
                }
                return workGrids;
            }
            set
            {
                // Assigning a new collection here neither hooks the grid event handlers nor resets
                // ActiveRow.
                SetProperty(ref workGrids, value, "WorkGrids");
            }
        }

        #endregion

        #region Method
        void grid_MouseMoveOutScrollBar(Point obj)
        {
            // Auto-scroll while dragging: beyond x 830 moves one step forward and below x 10 one
            // step back, while points in between do nothing. Each step blocks the calling thread
            // for 50 ms, which limits how fast repeated move events scroll.
            if (obj.X > 830)
            {
                ScrollValue += 1;
                Thread.Sleep(50);
            }
            if (obj.X < 10)
            {
                ScrollValue -= 1;
                Thread.Sleep(50);
            }
        }
        
        void grid_GetTotalBlocks()
        {
            // Counts blocks across every row of all four grids and hands the total to the active
            // row; for example, rows holding 3, 2 and 1 blocks give 6. Rows without a timeline add
            // nothing.
            int total = 0;
            if (workGrids != null)
            {
                foreach (var grid in workGrids)
                {
                    total += grid.Rows.Where(p => p.Timeline != null).Sum(p => p.Timeline.Timelines.Count);
                }
            }
            if (ActiveRow!=null)
            {
                ActiveRow.TotalBlockCurrentProgram = total;
            }
        }

        void grid_ShowFormEditBlock(object context)
        {
            // The cast requires an EditProgramStepPopupViewModel; the title is set on it before
            // the popup request is raised with it.
            var vm = (EditProgramStepPopupViewModel)context;
            vm.Title = "EditProgramStepPopup";
            ShowFormRequest.Raise(context as EditProgramStepPopupViewModel);
        }

        void grid_MouseMoveOutSideRow(object time)
        {
            try
            {
                // A mouse move reported from another row is passed to the active row.
                if (ActiveRow!=null)
                {
                    ActiveRow.OnMouseMoveInRowOther(time);
                }
            }
            catch (StackOverflowException)
            {
            }
        }

        void grid_MouseUpOutsideRow(object time)
        {
            // A time means the release happened over another row; null means it happened over the
            // header.
            if (time != null)
            {
                if (ActiveRow!=null)
                {
                    ActiveRow.OnMouseUpInRowOther(time);
                }
            }
            else
            {
                if (ActiveRow != null)
                {
                    ActiveRow.OnMouseUpHeader();
                }
            }
        }

        void GridRowSelected(object sender, EventArgs e)
        {
            // The cast requires a TimelineRowViewModel. A different row deactivates the previous
            // one, so only one row stays active across the grids, and a null sender leaves
            // ActiveRow unchanged.
            var row = (TimelineRowViewModel)sender;

            if (ActiveRow != null)
                if (row != ActiveRow)
                    ActiveRow.IsActive = false;
            if (row != null)
                ActiveRow = row;

        }

        public Dictionary<int, string> Durations
        {
            // Keys are the step lengths the Duration setter maps to a scroll range; a new
            // dictionary is built on each read.
            get { return new Dictionary<int, string>() { { 5, "5" }, { 15, "15" }, { 30, "30" }, { 60, "60" } }; }
        }

        #endregion

        #region Command
        private ICommand copyToCommand;
        public ICommand CopyToCommand
        {
            get
            {
                // Each command is created on first read and then reused.
                return copyToCommand ?? (copyToCommand = new DelegateCommand((param) => OnCopyTo()));
            }
        }

        private ICommand editTimelineCommand;
        public ICommand EditTimelineCommand
        {
            get
            {
                return editTimelineCommand ?? (editTimelineCommand = new DelegateCommand((param) => OnEditTimeline()));
            }
        }

        private ICommand listProgramCommand;
        public ICommand ListProgramCommand
        {
            get
            {
                return listProgramCommand ?? (listProgramCommand = new DelegateCommand((param) => OnListAllProgram()));
            }
        }

        private ICommand changeTimeCommand;
        public ICommand ChangeTimeCommand
        {
            get
            {
                return changeTimeCommand ?? (changeTimeCommand = new DelegateCommand((param) => OnChangeTime()));
            }
        }

        private ICommand mouseOverCommand;
        public ICommand MouseOverCommand
        {
            get
            {
                return mouseOverCommand ?? (mouseOverCommand = new DelegateCommand((param) => onMouseOver()));
            }
        }

        public void onMouseOver()
        {
            if (ActiveRow!=null)
            {
                // Mouse-over is handled the same way as a mouse release on the active row's
                // header.
                ActiveRow.OnMouseUpHeader();
            }
        }
        # endregion

        # region popup
        // Properties
        public InteractionRequest<INotification> ListAllProgramRequest { get; private set; }
        public InteractionRequest<INotification> CopyProgramToRequest { get; private set; }
        public InteractionRequest<INotification> ChangeTimeRequest { get; private set; }
        public InteractionRequest<INotification> ShowFormRequest { get; private set; }
        // Private Function
        private void OnCopyTo()
        {
            // if user click Copy to when No Program 
            if (SelectedProgram == null)
            {
                // There is nothing to copy without a selected program, so an error is shown and no
                // dialog opens.
                CustomMessageBox.ShowDialogError(Resources.ErrorInputInformation);
                return;
            }
            var view = new CopyProgramToAnotherView();
            // Receives the filtered programs field and the current selection.
            var vmScheduler = new CopyProgramToAnotherViewModel(this.programs, this.SelectedProgram);
            // The dialog's view model closes the window through this event; ShowDialog below
            // blocks until the window closes.
            vmScheduler.Close += () =>
            {
                if (view != null)
                {
                    view.Close();
                }
            };
            vmScheduler.UpdatePrograms += copyProgramToAnotherViewModel_UpdatePrograms;
            view.DataContext = vmScheduler;
            view.ShowDialog();
         }

        void copyProgramToAnotherViewModel_UpdatePrograms(object sender, EventArgs e)
        {
            // The copy dialog passes a program as the sender; selecting it repopulates the grids.
            SelectedProgram = (WELVINIAProgram)sender;
        }

        private void OnListAllProgram()
        {
            // Reading WorkGrids builds the grids if they do not exist yet.
            var vnSchelude = new ListAllProgramViewModel(this.WorkGrids);
            var view = new ListAllProgramView() { DataContext = vnSchelude };
            view.ShowDialog();
        }

        private void OnEditTimeline()
        {
            if(ActiveRow!=null)
            {
                // Adds a new block on the active row and does nothing when no row is active.
                ActiveRow.ShowNewBlock();
            }
        }

        private void OnChangeTime()
        {
            var t = new DateTimeViewModel(false) { DisplayHeader = Resources.TitleChangeTime };
           
            var view = new ChangeTimeView();

            // Reads father throughout, so it needs a view model built with a
            // ProgramSettingViewModel.
            var vm = new ChangeTimeViewModel(father,this) { Content = t };
            
            // load start time
            if (father.ProgramSetting.Setting.ProgramChangeTime != null)
            {
                // Preloads the time picker with the current change time, or with midnight when
                // none is set.
                t.CurrentTime = father.ProgramSetting.Setting.ProgramChangeTime;
            }
            else
            {
                t.CurrentTime = new HourInDay()
                {
                    Hours = 0,
                    Minutes = 0,
                    Seconds = 0
                };
            }
           
            vm.Close += () =>
            {
                if (view != null)
                {
                    view.Close();
                }
            };         
            
            view.DataContext = vm;
            view.ShowDialog();
        }
        # endregion
        private ITimelineService service;
        private int scrollValue;


        public void ChangeStartTime(HourInDay value)
        {
            // Pushes the new start time into every grid, building the grids first if needed.
            foreach (var item in WorkGrids) {
                item.StartTime = value;
            }
        }

        // init view model for schedule entry
        public void Init( ProgramSettingViewModel father)
        {
            // Goes through the Programs setter, so only positive-ID programs are kept. The
            // parameter is not stored in father, so grids built later still take their start time
            // from that field.
            Programs = father.ProgramSetting.Setting.Programs;
            // Selecting the first program fills the grids; this throws when no program has a
            // positive ID.
            SelectedProgram = Programs[0];
        }

        private void PopulateSetting()
        {
            if(SelectedProgram!=null)
            {
                if (SelectedProgram.Settings != null)
                {
                    // Null or empty settings leave every grid holding the settings it already had.
                    if (SelectedProgram.Settings.Count > 0)
                    {
                        
                            // Each grid gets only the settings of its own timeline type, matched
                            // by runtime type, in the index order WorkGrids was built with.
                            var sul = SelectedProgram.Settings.Where(s => s is PlayAudioSourceScheduleTimeline).ToList();
                            WorkGrids[0].Settings = sul;
                        sul = SelectedProgram.Settings.Where(s => s is ControlExternalOutputScheduleTimeline).ToList();
                        WorkGrids[1].Settings = sul;
                        
                        sul = SelectedProgram.Settings.Where(s => s is VolumeControlScheduleTimeline).ToList();
                        WorkGrids[2].Settings = sul;

                        // control other welvinia device
                        sul = SelectedProgram.Settings.Where(s => s is ControlOtherWELVINIAScheduleTimeline).ToList();
                        WorkGrids[3].Settings = sul;

                    }

                }
            }
           
        }

        // set row header of control external output
        public void Loadsystemsetting(WELVINIASystemSetting data)
        {
            // Row headers from the system setting apply only to the external output grid, and only
            // when it has rows.
            if(WorkGrids[1].RowCount>0)
            {
                WorkGrids[1].LoadRowHeader(data);
            }
        }

        public void GenerateAudioSetting(WELVINIAAudioSetting audiosetting)
        {
            
            var audioSources = service.GetAllAudioSources();
            // A null audio setting leaves every source unchanged.
            if (audiosetting != null)
            {
                if (targetDevice is DevicePT330)
                {
                    var simpleSDAudio = audioSources[typeof(SimpleSDAudioSource)];
                    if (simpleSDAudio != null)
                    {
                        // Matched by position: the n-th SD source takes the n-th SD message, so
                        // SDMessages needs at least as many entries as there are sources or the
                        // index throws.
                        int index = 0;
                        foreach (var item in simpleSDAudio)
                        {
                            item.Name = audiosetting.SDMessages[index].Name;
                            item.Duration = audiosetting.SDMessages[index].Duration;
                            index++;
                        }
                    }
                }
                else
                {
                    var msgAudio = audioSources[typeof(MessageAudioSource)];
                    if (msgAudio != null)
                    {
                        foreach (var item in msgAudio)
                        {
                            // Matched by ID: each message source takes the SD message whose IDInNo
                            // equals its Id, and every source needs such a match, since a missing
                            // one makes FirstOrDefault return null and the property read throws.
                            item.Name = audiosetting.SDMessages.FirstOrDefault(p => p.IDInNo == item.Id).Name;
                            item.Duration = audiosetting.SDMessages.FirstOrDefault(p => p.IDInNo == item.Id).Duration;
                        }
                    }
                    var listAudio = audioSources[typeof(ListAudioSource)];
                    foreach (var item in listAudio)
                    {
                        // Play list sources are matched the same way against PlayLists, and each
                        // one also needs a match.
                        item.Name = audiosetting.PlayLists.FirstOrDefault(p => p.IDInNo == item.Id).Name;
                        item.Duration = audiosetting.PlayLists.FirstOrDefault(p => p.IDInNo == item.Id).Duration;
                    }
                }
            }
            
        }
        public void GenerateNewAudioSetting()
        {
            // Resets the same sources that GenerateAudioSetting fills, clearing their names and
            // setting their durations to zero, with the branch again chosen by the device type.
            var audioSources = service.GetAllAudioSources();
            if (targetDevice is DevicePT330)
            {
                var simpleSDAudio = audioSources[typeof(SimpleSDAudioSource)];
                if (simpleSDAudio != null)
                {
                    foreach (var item in simpleSDAudio)
                    {
                        item.Name ="";
                        item.Duration = 0;

                    }
                }
            }
            else
            {
                var msgAudio = audioSources[typeof(MessageAudioSource)];
                if (msgAudio != null)
                {
                    foreach (var item in msgAudio)
                    {
                        item.Name = "";
                        item.Duration = 0;
                    }
                }
                var listAudio = audioSources[typeof(ListAudioSource)];
                foreach (var item in listAudio)
                {
                    item.Name = "";
                    item.Duration = 0;
                }
            }
        }

        public int ScrollValue
        {
            // Not clamped here; the edge auto-scroll changes it by one step per qualifying mouse
            // move.
            set
            {
                SetProperty(ref scrollValue, value, "ScrollValue");
            }
            get
            {
                return scrollValue;
            }
        }
    }
}
