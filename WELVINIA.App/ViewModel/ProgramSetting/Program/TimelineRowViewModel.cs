/*
 * Provides the abstract view model for one row of the timeline grid, where the user drags,
 * double-clicks or uses row commands to build and edit time blocks. A press in a row (OnMouseDown)
 * creates a temporary block and anchors it at the pressed hour. Each move while the button is held
 * (OnMouseMove or OnMouseMoveInRowOther) stretches that block left or right of the anchor. The
 * release (OnMouseUp, OnMouseUpInRowOther, OnMouseUpHeader or the global MouseHook) either opens
 * the modal edit popup or drops the draft, and EndCreateBlock always runs last to reset the shared
 * drag fields and unhook the global mouse-up handler. Global.CurrentRowActive and
 * Global.IsMouseLeftDown are shared by all rows, and the events let the owner route moves and
 * releases that happen over a different row. Copy, cut, paste and delete replace the whole block
 * collection of the row and use ClipboardWrapper tagged with the owner's runtime type.
 */
namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using WELVINIA.App.Services;
    using WELVINIA.App.Utilities;
    using WELVINIA.App.View.ProgramSetting.Program;
    using WELVINIA.Framework.Domain.ProgramSetting.Program;
    using WELVINIA.Infrastructure;
    using WELVINIA.Infrastructure.Behavior;
    using WELVINIA.Infrastructure.Enums;
    using WELVINIA.Infrastructure.MessageBox;
    using WELVINIA.Infrastructure.MVVM;
    using WELVINIA.Infrastructure.Validation;
    using WELVINIA.Controls.ZendeBex;
    using WELVINIA.Framework.Resources.Properties;

    /// <summary>
    /// Class of row in timeline
    /// </summary>
    public abstract class TimelineRowViewModel : ViewModelBase
    {
        #region Members

        /// <summary>
        /// Block under the pointer as found by SetCursor; it is set when the pointer is inside a
        /// block and cleared to null when it is not.
        /// </summary>
        private TimeBlockModel activeBlock;

        /// <summary>
        /// Indicate the left button on this control is press or not
        /// </summary>
        protected bool isKeyDown;

        /// <summary>
        /// Hold the previous position when move mouse
        /// </summary>
        protected HourInDay previousHour;

        /// <summary>
        /// Hold old x value
        /// </summary>
        protected Point startPoint;

        /// <summary>
        /// Hour where the current drag started; it stays fixed as the anchor, becoming Start when
        /// the pointer moves right and End when it moves left.
        /// </summary>
        private HourInDay startBlock;

        /// <summary>
        /// Hold a object to draw when mouse move
        /// </summary>
        protected TimeBlockModel addingModel;

        /// <summary>
        /// The Timeline Service
        /// </summary>
        private ITimelineService service;

        /// <summary>
        /// The timeline grid view model own this row
        /// </summary>
        private readonly TimelineGridViewModel Owner;

        #endregion

        #region Constructor

        #region CreateDefaultBlockModel method
        /// <summary>
        /// Create default block
        /// </summary>
        /// <param name="isRegisterBlockEvent"> isRegisterBlockEvent </param>
        /// <returns> The value after process </returns>
        public abstract TimeBlockModel CreateDefaultBlockModel(bool isRegisterBlockEvent = true);
        #endregion CreateDefaultBlockModel method

        /// <summary>
        /// IsProgramSettingView
        /// </summary>
        public bool IsProgramSettingView { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimelineRowViewModel"/> class.
        /// </summary>
        /// <param name="owner"> The timeline grid view model own this row </param>
        public TimelineRowViewModel(TimelineGridViewModel owner)
        {
            // The owner's RowCount gates cut and copy, and its runtime type tags clipboard data so
            // paste only accepts rows from the same kind of grid.
            this.Owner = owner;
            // Starts in the value 2, the same value SetCursor uses when the pointer is not over
            // any block.
            this.IsResizeAble = 2;
            // Service instance is obtained once from the factory for the lifetime of the row.
            this.service = TimelineServiceFactory.DefaultTimelineService();
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsShowProgramSetting.
        /// </summary>
        public bool IsShowProgramSetting { get; set; }

        /// <summary>
        /// GridView Header
        /// </summary>
        public string GridViewHeader { get; set; }

        #endregion

        #region UI Actions

        /// <summary>
        /// Indicate if this row is active or not
        /// </summary>
        private bool isActive;

        /// <summary>
        /// Indicate if this row is active or not
        /// </summary>
        public bool IsActive
        {
            // Plain read of the backing field; changes only go through the setter so bindings are
            // notified.
            get
            {
                return this.isActive;
            }

            // SetProperty stores the value and raises change notification for "IsActive", which
            // OnRowSelected relies on to update the view.
            set
            {
                this.SetProperty(ref this.isActive, value, "IsActive");
            }
        }

        /// <summary>
        /// Id of row
        /// </summary>
        public string RowID { get; set; }

        /// <summary>
        /// Start time of block   
        /// </summary>
        public HourInDay StartTime { get; set; }

        /// <summary>
        /// Allow playoneShot or not
        /// </summary>
        public bool IsAllowAddPlayOneShot { get; set; }

        /// <summary>
        /// ControlTargetID
        /// </summary>
        public int ControlTargetID { get; set; }

        /// <summary>
        /// Total block in current program
        /// </summary>
        public int TotalBlockCurrentProgram { get; set; }

        /// <summary>
        /// Mouse is pressed or not
        /// </summary>
        private bool isMouseLeftPress;

        /// <summary>
        /// Mouse is pressed or not
        /// </summary>
        public bool IsMouseLeftPress
        {
            // The value is also copied to a process-wide flag, so any code reading
            // Global.IsMouseLeftDown sees the press state of the row that last set it.
            set
            {
                this.SetProperty(ref this.isMouseLeftPress, value, "IsMouseLeftPress");
                // Written after SetProperty, so the global flag follows this row even when the
                // value did not change.
                Global.IsMouseLeftDown = value;
            }

            // OnMouseMove reads this getter and does nothing unless it is true.
            get
            {
                return this.isMouseLeftPress;
            }
        }

        /// <summary>
        /// Using this event to hold who is processing row selected command
        /// </summary>
        private EventHandler<EventArgs> rowSelected;

        /// <summary>
        /// Using this event to hold who is processing row selected command
        /// </summary>
        public event EventHandler<EventArgs> RowSelected
        {
            // Adds the handler without a lock: a new combined delegate is built from a snapshot
            // and swapped in only if the field still holds that snapshot.
            add
            {
                EventHandler<EventArgs> handler = this.rowSelected;
                EventHandler<EventArgs> newHandler;
                // Loops until no other thread replaced the delegate between the read and the swap;
                // each retry combines against the latest value.
                do
                {
                    newHandler = handler;
                    EventHandler<EventArgs> newHandlerOne = (EventHandler<EventArgs>)Delegate.Combine(newHandler, value);
                    // CompareExchange returns the value it found; if that differs from the
                    // snapshot, another subscription won the race and the loop repeats with the
                    // returned value.
                    handler = Interlocked.CompareExchange(ref this.rowSelected, newHandlerOne, newHandler);
                }
                while (handler != newHandler);
            }

            // Removal follows the same compare-and-swap loop, so concurrent add and remove calls
            // cannot lose each other's changes.
            remove
            {
                EventHandler<EventArgs> handler = this.rowSelected;
                EventHandler<EventArgs> newHandler;
                do
                {
                    newHandler = handler;
                    // Delegate.Remove returns null when the last handler goes away, which is what
                    // the null checks before raising the event rely on.
                    EventHandler<EventArgs> newHandlerOne = (EventHandler<EventArgs>)Delegate.Remove(newHandler, value);
                    handler = Interlocked.CompareExchange(ref this.rowSelected, newHandlerOne, newHandler);
                }
                while (handler != newHandler);
            }
        }

        /// <summary>
        /// Using this event to hold who is processing MouseUpOutsideRow command
        /// </summary>
        private MouseUpEventHandler mouseUpOutsideRow;

        /// <summary>
        /// Using this event to hold who is processing MouseUpOutsideRow command
        /// </summary>
        public event MouseUpEventHandler MouseUpOutsideRow
        {
            // Same compare-and-swap subscription as RowSelected; OnMouseUp raises this with the
            // raw mouse parameter when another row owns the drag.
            add
            {
                MouseUpEventHandler handler = this.mouseUpOutsideRow;
                MouseUpEventHandler newHandler;
                do
                {
                    newHandler = handler;
                    MouseUpEventHandler newHandlerOne = (MouseUpEventHandler)Delegate.Combine(newHandler, value);
                    handler = Interlocked.CompareExchange(ref this.mouseUpOutsideRow, newHandlerOne, newHandler);
                }
                while (handler != newHandler);
            }

            // Lock-free removal matching the add accessor above.
            remove
            {
                MouseUpEventHandler handler = this.mouseUpOutsideRow;
                MouseUpEventHandler newHandler;
                do
                {
                    newHandler = handler;
                    MouseUpEventHandler newHandlerOne = (MouseUpEventHandler)Delegate.Remove(newHandler, value);
                    handler = Interlocked.CompareExchange(ref this.mouseUpOutsideRow, newHandlerOne, newHandler);
                }
                while (handler != newHandler);
            }
        }

        /// <summary>
        /// Using this event to hold who is processing MouseMoveOutSideRow command
        /// </summary>
        private MouseUpEventHandler mouseMoveOutSideRow;

        /// <summary>
        /// Using this event to hold who is processing MouseMoveOutSideRow command
        /// </summary>
        public event MouseUpEventHandler MouseMoveOutSideRow
        {
            // Subscribers receive the raw parameter list from OnMouseMove when the button is held
            // over this row while another row owns the drag.
            add
            {
                MouseUpEventHandler handler = this.mouseMoveOutSideRow;
                MouseUpEventHandler newHandler;
                do
                {
                    newHandler = handler;
                    MouseUpEventHandler newHandlerOne = (MouseUpEventHandler)Delegate.Combine(newHandler, value);
                    handler = Interlocked.CompareExchange(ref this.mouseMoveOutSideRow, newHandlerOne, newHandler);
                }
                while (handler != newHandler);
            }

            remove
            {
                MouseUpEventHandler handler = this.mouseMoveOutSideRow;
                MouseUpEventHandler newHandler;
                do
                {
                    newHandler = handler;
                    MouseUpEventHandler newHandlerOne = (MouseUpEventHandler)Delegate.Remove(newHandler, value);
                    handler = Interlocked.CompareExchange(ref this.mouseMoveOutSideRow, newHandlerOne, newHandler);
                }
                while (handler != newHandler);
            }
        }

        /// <summary>
        /// Using this event to hold who is processing MouseMoveOutScrollBar command
        /// </summary>
        private Action<Point> mouseMoveOutScrollBar;

        /// <summary>
        /// Using this event to hold who is processing MouseMoveOutScrollBar command
        /// </summary>
        public event Action<Point> MouseMoveOutScrollBar
        {
            // Raised with the pointer position on every drag step that extends the temporary
            // block, in both move handlers.
            add
            {
                Action<Point> handler = this.mouseMoveOutScrollBar;
                Action<Point> newHandler;
                do
                {
                    newHandler = handler;
                    Action<Point> newHandlerOne = (Action<Point>)Delegate.Combine(newHandler, value);
                    handler = Interlocked.CompareExchange(ref this.mouseMoveOutScrollBar, newHandlerOne, newHandler);
                }
                while (handler != newHandler);
            }

            remove
            {
                Action<Point> handler = this.mouseMoveOutScrollBar;
                Action<Point> newHandler;
                do
                {
                    newHandler = handler;
                    Action<Point> newHandlerOne = (Action<Point>)Delegate.Remove(newHandler, value);
                    handler = Interlocked.CompareExchange(ref this.mouseMoveOutScrollBar, newHandlerOne, newHandler);
                }
                while (handler != newHandler);
            }
        }

        /// <summary>
        /// Using this event to hold who is processing OnGetTotalBlocks command
        /// </summary>
        private Action getTotalBlocks;

        /// <summary>
        /// Using this event to hold who is processing OnGetTotalBlocks command
        /// </summary>
        public event Action GetTotalBlocks
        {
            // Raised without arguments right before TotalBlockCurrentProgram is read in Paste and
            // ShowEditForm.
            add
            {
                Action handler = this.getTotalBlocks;
                Action newHandler;
                do
                {
                    newHandler = handler;
                    Action newHandlerOne = (Action)Delegate.Combine(newHandler, value);
                    handler = Interlocked.CompareExchange(ref this.getTotalBlocks, newHandlerOne, newHandler);
                }
                while (handler != newHandler);
            }

            remove
            {
                Action handler = this.getTotalBlocks;
                Action newHandler;
                do
                {
                    newHandler = handler;
                    Action newHandlerOne = (Action)Delegate.Remove(newHandler, value);
                    handler = Interlocked.CompareExchange(ref this.getTotalBlocks, newHandlerOne, newHandler);
                }
                while (handler != newHandler);
            }
        }

        #region RowSelectedCommand

        /// <summary>
        /// RowSelected Command
        /// </summary>
        private ICommand rowSelectedCommand;

        /// <summary>
        /// Get the RowSelectedCommand
        /// </summary>
        public ICommand RowSelectedCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding shares one
                // instance; executing it ignores the parameter.
                return this.rowSelectedCommand ?? (this.rowSelectedCommand = new DelegateCommand(param => this.OnRowSelected()));
            }
        }
        #endregion

        #region Delete Action
        #region Delete Command

        /// <summary>
        /// Delete command
        /// </summary>
        private ICommand deleteCommand;

        /// <summary>
        /// Check if DeleteCommand can execute
        /// </summary>
        /// <returns> True if this row has element. Other false.</returns>
        private bool CanDelete()
        {
            // Allows delete only when the row holds at least one block.
            return this.Timeline.Timelines.Count > 0;
        }

        /// <summary>
        /// Gets the DeleteCommand.
        /// </summary>
        /// <value>The DeleteCommand.</value>
        public ICommand DeleteCommand
        {
            get
            {
                // CanDelete is consulted by the command infrastructure before Delete may run.
                return this.deleteCommand ?? (this.deleteCommand = new DelegateCommand(param => this.Delete(), param => this.CanDelete()));
            }
        }

        /// <summary>
        /// Remove all block in this row
        /// </summary>
        private void Delete()
        {
            // Nothing changes unless the user answers Yes to the confirmation that names this row.
            if (WELVINIAMessageBoxResult.Yes == CustomMessageBox.ShowDialog(String.Format(Resources.ConfirmDeleteProgramRow, this.DisplayName), Resources.TitleMessageQuestion, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                // Assigns a new empty collection instead of clearing the current one, so the
                // previous collection instance keeps its items.
                this.Timeline.Timelines = new ObservableCollection<TimeBlockModel>();
            }
        }
        #endregion
        #endregion

        #region Cut Action
        #region Cut Command

        /// <summary>
        /// Cut command
        /// </summary>
        private ICommand cutCommand;

        /// <summary>
        /// Check if CutCommand can execute
        /// </summary>
        /// <returns> True if this row has element and at least 2 rows. Other false.</returns>
        private bool HasData()
        {
            // Shared by cut and copy: the row must hold blocks and the owner grid must contain
            // more than one row, so with a single row both commands stay disabled.
            return (this.Timeline.Timelines.Count > 0 && this.Owner.RowCount > 1);
        }

        /// <summary>
        /// Gets the CutCommand.
        /// </summary>
        /// <value>The CutCommand.</value>
        public ICommand CutCommand
        {
            get
            {
                // Cut reuses HasData as its can-execute check, the same rule as Copy.
                return this.cutCommand ?? (this.cutCommand = new DelegateCommand(param => this.Cut(), param => this.HasData()));
            }
        }

        /// <summary>
        /// Remove all block in this row and set to cut buffer
        /// </summary>
        private void Cut()
        {
            // Takes the live collection, not a copy, before handing it to the clipboard.
            ObservableCollection<TimeBlockModel> row = this.Timeline.Timelines;
            if (row != null)
            {
                // Records the owner type first so CanPaste can compare it against the grid type of
                // the target row.
                ClipboardWrapper.CurrentOwnerType = this.Owner.GetType();
                ClipboardWrapper.SetData(row);
                // A fresh empty collection replaces the row's blocks, so the instance handed to
                // the clipboard is not emptied by this row.
                this.Timeline.Timelines = new ObservableCollection<TimeBlockModel>();
            }
        }
        #endregion
        #endregion

        #region Cope Action
        #region Copy Command

        /// <summary>
        /// Copy command
        /// </summary>
        private ICommand copyCommand;

        /// <summary>
        /// Gets the CopyCommand.
        /// </summary>
        /// <value>The CopyCommand.</value>
        public ICommand CopyCommand
        {
            get
            {
                // Copy is enabled under the same rule as Cut, through HasData.
                return this.copyCommand ?? (this.copyCommand = new DelegateCommand(param => this.Copy(), param => this.HasData()));
            }
        }

        /// <summary>
        /// Copy all element to datagrid row
        /// </summary>
        private void Copy()
        {
            // Same clipboard hand-off as Cut, but the row keeps its blocks.
            ObservableCollection<TimeBlockModel> row = this.Timeline.Timelines;
            if (row != null)
            {
                ClipboardWrapper.CurrentOwnerType = this.Owner.GetType();
                ClipboardWrapper.SetData(row);
            }
        }
        #endregion
        #endregion

        #region Paste Action
        #region Paste Command

        /// <summary>
        /// Paste command
        /// </summary>
        private ICommand pasteCommand;

        /// <summary>
        /// Check if CanPaste execute
        /// </summary>
        /// <returns> True if element is exist and bofor is row. Other false. </returns>
        private bool CanPaste()
        {
            // Paste is enabled only when the clipboard holds a list of TimeBlockModel and that
            // list was tagged with the same owner type as this row's grid.
            return (ClipboardWrapper.IsExistListData<TimeBlockModel>() && ClipboardWrapper.CurrentOwnerType == this.Owner.GetType());
        }

        /// <summary>
        /// Gets the PasteCommand.
        /// </summary>
        /// <value>The PasteCommand.</value>
        public ICommand PasteCommand
        {
            get
            {
                return this.pasteCommand ?? (this.pasteCommand = new DelegateCommand(param => this.Paste(), param => this.CanPaste()));
            }
        }

        /// <summary>
        /// Paste
        /// </summary>
        private void Paste()
        {
            // Subscribers run first so TotalBlockCurrentProgram is read after they have had a
            // chance to set it.
            if (this.getTotalBlocks != null)
            {
                this.getTotalBlocks();
            }

            // A null result from the clipboard skips the paste with no message.
            IEnumerable<TimeBlockModel> row = ClipboardWrapper.GetCollection<TimeBlockModel>();
            if (row != null)
            {
                // The program-wide total after pasting may not exceed 999; for example 990
                // existing plus 9 pasted is 999 and proceeds, while 990 plus 10 is 1000 and shows
                // the PA_EXCEPTION_111 error instead.
                if ((TotalBlockCurrentProgram + row.ToList().Count) <= 999)
                {
                    // The paste replaces the whole row, so the user must confirm replacing it.
                    if (WELVINIAMessageBoxResult.Yes == CustomMessageBox.ShowDialog(String.Format(Resources.ConfirmReplaceRow, this.DisplayName), Resources.TitleMsgReplaceProgram, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Question))
                    {
                        // Stamps this row's ControlTargetID onto the blocks enumerated from the
                        // clipboard so they belong to the target row.
                        row.ToList().ForEach(p => p.ControlTargetID = this.ControlTargetID);
                        // The row's collection is replaced by a new one built from the clipboard
                        // sequence; existing blocks are discarded.
                        this.Timeline.Timelines = new ObservableCollection<TimeBlockModel>(row);
                    }
                }
                else
                {
                    // Shown when the 999-block limit would be exceeded; the row is left unchanged.
                    CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.PA_EXCEPTION_111));
                }
            }
        }
        #endregion
        #endregion
        #endregion

        #region Properties

        #region Timeline
        /// <summary>
        /// Property of TimeLine
        /// </summary>
        protected ScheduleTimeline timeline;
        /// <summary>
        /// Property of TimeLine
        /// </summary>
        public ScheduleTimeline Timeline
        {
            get
            {
                return this.timeline;
            }

            set
            {
                // SetProperty raises "Timeline" only when the whole ScheduleTimeline is replaced,
                // not when its Timelines collection is swapped.
                this.SetProperty(ref this.timeline, value, "Timeline");
            }
        }
        #endregion

        #region IsResizeAble
        /// <summary>
        /// Resize block is enable or default
        /// </summary>
        protected int isResizeAble;
        /// <summary>
        /// Resize block is enable or default
        /// </summary>
        public int IsResizeAble
        {
            get
            {
                return this.isResizeAble;
            }

            set
            {
                // SetCursor writes 0, 1 or 2 here, and the view binds to it.
                this.SetProperty(ref this.isResizeAble, value, "IsResizeAble");
            }
        }
        #endregion
        #endregion

        #region Commands

        #region Block Clicked
        /// <summary>
        /// Block clicked
        /// </summary>
        protected ICommand blockClickedCommand;

        /// <summary>
        /// Get BlockClicked command
        /// </summary>
        public ICommand BlockClickedCommand
        {
            get
            {
                // Block clicks from the view are handled as double-clicks, with the parameter
                // deciding between editing an existing block and adding a new one.
                return this.blockClickedCommand ?? (this.blockClickedCommand = new DelegateCommand(param => this.OnMouseDoubleClicked(param)));
            }
        }
        #endregion

        #region Mouse Left Clicked
        /// <summary>
        /// Mouse left clicked
        /// </summary>
        protected ICommand mouseLeftClickedCommand;
        /// <summary>
        /// Get MouseLeftClicked command
        /// </summary>
        public ICommand MouseLeftClickedCommand
        {
            get
            {
                // A left click only selects the row; the clicked time is ignored.
                return this.mouseLeftClickedCommand ?? (this.mouseLeftClickedCommand = new DelegateCommand(param => this.OnMouseLeftClicked(param)));
            }
        }
        #endregion

        #region Mouse Up
        /// <summary>
        /// Mouse Up
        /// </summary>
        protected ICommand mouseUpCommand;
        /// <summary>
        /// Get MouseUp command
        /// </summary>
        public ICommand MouseUpCommand
        {
            get
            {
                // Routes the row's mouse release to OnMouseUp with the view's parameter list.
                return this.mouseUpCommand ?? (this.mouseUpCommand = new DelegateCommand(param => this.OnMouseUp(param)));
            }
        }
        #endregion

        #region Mouse Move
        /// <summary>
        /// Mouse Move
        /// </summary>
        protected ICommand mouseMoveCommand;
        /// <summary>
        /// Get MouseMove command
        /// </summary>
        public ICommand MouseMoveCommand
        {
            get
            {
                // Routes every mouse move over the row to OnMouseMove.
                return this.mouseMoveCommand ?? (this.mouseMoveCommand = new DelegateCommand(param => this.OnMouseMove(param)));
            }
        }
        #endregion

        #region Mouse Down
        /// <summary>
        /// Mouse down
        /// </summary>
        protected ICommand mouseDownCommand;
        /// <summary>
        /// Get MouseDown command
        /// </summary>
        public ICommand MouseDownCommand
        {
            get
            {
                // The parameter is expected to be a list whose item 0 is a Point and item 1 an
                // HourInDay.
                return this.mouseDownCommand ?? (this.mouseDownCommand = new DelegateCommand(param => this.OnMouseDown(param)));
            }
        }
        #endregion
        #endregion

        #region Functions

        #region UI Action

        /// <summary>
        /// Marks this row active and raises the row selected event
        /// </summary>
        private void OnRowSelected()
        {
            // A row that is already active does nothing, so repeated clicks raise the event once.
            if (!this.IsActive)
            {
                // Without a subscriber the row is not marked active either.
                if (this.rowSelected != null)
                {
                    // IsActive is set before the event fires, so handlers already see this row as
                    // active.
                    this.IsActive = true;
                    this.rowSelected(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Set cursor resize
        /// </summary>
        /// <param name="currentPoint"> The current point. </param>
        private void SetCursor(HourInDay currentPoint)
        {
            // Chooses IsResizeAble from the pointer time: 2 when not over a block, 1 over a block,
            // and 0 when within two minutes of either edge.
            TimeBlockModel selectedModel;
            if (currentPoint != null && this.VerifyMouseDownOnBlock(currentPoint, out selectedModel))
            {
                // Remembers the hit block; it is cleared again in the else branch.
                this.activeBlock = selectedModel;
                // Edge tolerance in minutes, used by all four checks below.
                int valueSubtract = 2;
                // Default while over a block; each edge check below may lower it to 0 and return.
                this.IsResizeAble = 1;
                // Minutes from the block start to the pointer; with Start 10:00 and a pointer at
                // 10:01 this is 1, inside 0..2, so IsResizeAble becomes 0.
                int result = (currentPoint - selectedModel.Start).ToMinutes();

                if (result <= valueSubtract && result >= 0)
                {
                    this.IsResizeAble = 0;
                    return;
                }

                // Same test with the operands swapped, catching a pointer just before the start.
                result = (selectedModel.Start - currentPoint).ToMinutes();
                if (result <= valueSubtract && result >= 0)
                {
                    this.IsResizeAble = 0;
                    return;
                }

                // Minutes from the pointer to the end; with End 11:00 and a pointer at 10:59 this
                // is 1, so the end edge also gives 0.
                result = (selectedModel.End - currentPoint).ToMinutes();
                if (result <= valueSubtract && result >= 0)
                {
                    this.IsResizeAble = 0;
                    return;
                }

                // Final check for a pointer just past the end; if none of the four checks hits,
                // the value stays 1.
                result = (currentPoint - selectedModel.End).ToMinutes();
                if (result <= valueSubtract && result >= 0)
                {
                    this.IsResizeAble = 0;
                    return;
                }
            }
            else
            {
                // Pointer time is null or outside every block.
                this.IsResizeAble = 2;
                this.activeBlock = null;
            }
        }

        /// <summary>
        /// Mouse down
        /// </summary>
        private void OnMouseDown(object param)
        {
            // Hooks the global mouse-up on every press, even when the parameter is unusable;
            // EndCreateBlock removes this handler again.
            MouseHook.OnMouseUp += this.MouseHook_OnMouseUp;
            // Item 1 is the HourInDay under the pointer; when it is null no drag state is
            // prepared.
            if (param != null && ((List<object>)param)[1] != null)
            {
                // previousHour being non-null is the signal the move and up handlers check for an
                // active drag.
                this.previousHour = (HourInDay)((List<object>)param)[1];
                this.startPoint = (Point)((List<object>)param)[0];
                // The draft block is created with false; EndCreateBlock later removes every block
                // whose IsRegisterEvent is false.
                this.addingModel = this.CreateDefaultBlockModel(false);
                this.addingModel.ControlTargetID = this.ControlTargetID;
                this.addingModel.Name = this.DisplayName;
                // The anchor hour; Start and End both begin here, so the draft has zero length
                // until the pointer moves.
                this.startBlock = (HourInDay)((List<object>)param)[1];
                this.addingModel.Start = (HourInDay)((List<object>)param)[1];
                this.addingModel.End = (HourInDay)((List<object>)param)[1];
                // Claims the drag for this row, so move events over other rows are forwarded
                // instead of starting their own drag.
                Global.CurrentRowActive = this.RowID;
            }
        }

        /// <summary>
        /// Mouse hook
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="p"> The p. </param>
        private void MouseHook_OnMouseUp(object sender, Point p)
        {
            // Checks where the global release happened, using the current DPI to scale the
            // window-relative bounds.
            DpiStruct currentDPI = GUIHelper.GetCurrentDPI();
            // The two views use different vertical bounds; in both, a release outside the box
            // cancels the draft through MouseUpOutSideForm.
            if (this.IsProgramSettingView)
            {
                // A release right of Left+1016 or left of Left+150 (scaled along X) counts as
                // outside; releases inside the box change nothing here.
                if (p.X > GUIHelper.ScaleAlongX(Position.Left + 1016, currentDPI))
                {
                    this.MouseUpOutSideForm(p);
                }
                else if (p.X < GUIHelper.ScaleAlongX(Position.Left + 150, currentDPI))
                {
                    this.MouseUpOutSideForm(p);
                }
                else if (p.Y < GUIHelper.ScaleAlongY(Position.Top + 180, currentDPI))
                {
                    this.MouseUpOutSideForm(p);
                }
                else if (p.Y > GUIHelper.ScaleAlongY(Position.Top + 715, currentDPI))
                {
                    this.MouseUpOutSideForm(p);
                }
            }
            else
            {
                // Same horizontal bounds, but vertically the box spans Top+100 to Top+641 instead
                // of Top+180 to Top+715.
                if (p.X > GUIHelper.ScaleAlongX(Position.Left + 1016, currentDPI))
                {
                    this.MouseUpOutSideForm(p);
                }
                else if (p.X < GUIHelper.ScaleAlongX(Position.Left + 150, currentDPI))
                {
                    this.MouseUpOutSideForm(p);
                }
                else if (p.Y < GUIHelper.ScaleAlongY(Position.Top + 100, currentDPI))
                {
                    this.MouseUpOutSideForm(p);
                }
                else if (p.Y > GUIHelper.ScaleAlongY(Position.Top + 641, currentDPI))
                {
                    this.MouseUpOutSideForm(p);
                }
            }
        }
        #endregion

        #region Verify

        /// <summary>
        /// Check mouse up on a block or not
        /// </summary>
        /// <param name="time"> Time to verify </param>
        /// <param name="selectedBlock"> Block valid </param>
        /// <returns>Boolean value</returns>
        private bool VerifyMouseDownOnBlock(HourInDay time, out TimeBlockModel selectedBlock)
        {
            // Returns the first block in collection order whose range contains the time, so with
            // overlapping blocks the earlier one wins.
            if (this.Timeline != null && this.Timeline.Timelines.Count > 0)
            {
                // IsInRange decides the hit, including how the block edges are treated.
                foreach (var block in this.Timeline.Timelines)
                {
                    if (block.IsInRange(time))
                    {
                        selectedBlock = block;
                        return true;
                    }
                }

                // Blocks exist but none contains the time.
                selectedBlock = null;
                return false;
            }

            // No timeline or an empty collection always yields false with a null block.
            selectedBlock = null;
            return false;
        }

        /// <summary>
        /// Verify time block current is overriding existing blocks.
        /// </summary>
        /// <param name="currentBlock">
        /// The current block.
        /// </param>
        /// <returns>
        /// True if override, otherwise false.
        /// </returns>
        private bool VerifyBlockOverride(TimeBlockModel currentBlock)
        {
            // Returns false for any block, so OnMouseUp and OnMouseUpInRowOther take their first
            // branch whenever their null checks pass.
            return false;
        }
        #endregion

        #region Mouse Event

        #region On Mouse Move
        /// <summary>
        /// Mouse move
        /// </summary>
        public void OnMouseMove(object param)
        {
            // Extends the draft block while the left button is held and this row owns the drag;
            // otherwise it may forward the move to other listeners.
            try
            {
                // Moves without a held button are ignored entirely.
                if (this.IsMouseLeftPress)
                {
                    // Continuing the drag needs this row to own it, a valid hour in item 1, and
                    // both the draft and previousHour set by OnMouseDown.
                    if (Global.CurrentRowActive == this.RowID && param != null && ((List<object>)param)[1] != null && this.addingModel != null && this.previousHour != null)
                    {
                        // An hour beyond 24 cancels the drag: the draft is removed, the row is
                        // refreshed, the cursor state reset and a warning shown.
                        if (((HourInDay)((List<object>)param)[1]).Hours > 24)
                        {
                            // The draft leaves the collection before the refresh so it is not
                            // copied into the new instance.
                            this.RemoveCurrentBlock();
                            this.Timeline.Timelines = new ObservableCollection<TimeBlockModel>(this.Timeline.Timelines);
                            this.IsResizeAble = 2;
                            // A fresh unregistered model replaces the draft, so later moves still
                            // find a non-null addingModel.
                            this.addingModel = this.CreateDefaultBlockModel(false);
                            CustomMessageBox.ShowDialogWarning("Mouse move outside control");
                        }
                        else
                        {
                            // The draft becomes visible only on the first move; a press without
                            // movement never adds it to the row.
                            if (!this.Timeline.Timelines.Contains(this.addingModel))
                            {
                                this.Timeline.Timelines.Add(this.addingModel);
                            }

                            // The branch is chosen by whether the pointer X is right of the press
                            // point; then Start is held at the anchor and End follows the pointer,
                            // e.g. anchor 08:00 at x 200, pointer at 09:00 and x 260 gives 08:00
                            // to 09:00.
                            if ((this.startBlock.ToSeconds() < ((HourInDay)((List<object>)param)[1]).ToSeconds() && this.startPoint.X < ((Point)((List<object>)param)[0]).X) || this.startPoint.X < ((Point)((List<object>)param)[0]).X)
                            {
                                this.addingModel.Start = this.startBlock;
                                this.OnMouseMoveNext(((HourInDay)((List<object>)param)[1]));
                            }
                            else if ((this.startBlock.ToSeconds() > ((HourInDay)((List<object>)param)[1]).ToSeconds() || (this.startPoint.X > ((Point)((List<object>)param)[0]).X || (this.startBlock.ToSeconds() < ((HourInDay)((List<object>)param)[1]).ToSeconds() && this.startPoint.X < ((Point)((List<object>)param)[0]).X))))
                            {
                                // Moving left, End is pinned to the anchor and Start follows the
                                // pointer, e.g. pointer at 07:00 and x 140 gives 07:00 to 08:00;
                                // with equal X and a later time neither branch runs.
                                this.addingModel.End = this.startBlock;
                                this.OnMouseMovePriveous((HourInDay)((List<object>)param)[1]);
                            }

                            // Subscribers get the pointer position after every extension step.
                            if (this.mouseMoveOutScrollBar != null)
                            {
                                // Item 0 of the parameter is the pointer Point.
                                this.mouseMoveOutScrollBar((Point)((List<object>)param)[0]);
                            }
                        }
                    }
                    else if (Global.CurrentRowActive != this.RowID && this.addingModel == null && this.IsMouseLeftPress && this.mouseMoveOutSideRow != null)
                    {
                        // Another row owns the drag and this row has no draft, so the raw
                        // parameter is passed on for that owner to handle.
                        this.mouseMoveOutSideRow(param);
                    }
                }
            }
            catch (StackOverflowException)
            {
            }
        }

        /// <summary>
        /// Mouse move in row other
        /// </summary>
        /// <param name="param"> The param. </param>
        public void OnMouseMoveInRowOther(object param)
        {
            // Same extension logic as OnMouseMove for callers outside this row's own command; it
            // has no forwarding branch, so it never raises MouseMoveOutSideRow.
            try
            {
                // All conditions are checked at once, including the held button and ownership of
                // the drag.
                if (this.IsMouseLeftPress && Global.CurrentRowActive == this.RowID && param != null && ((List<object>)param)[1] != null && this.addingModel != null && this.previousHour != null)
                {
                    // Over 24 hours the draft is discarded and a warning shown, as in OnMouseMove.
                    if (((HourInDay)((List<object>)param)[1]).Hours > 24)
                    {
                        this.RemoveCurrentBlock();
                        this.Timeline.Timelines = new ObservableCollection<TimeBlockModel>(this.Timeline.Timelines);
                        this.IsResizeAble = 2;
                        this.addingModel = this.CreateDefaultBlockModel(false);
                        CustomMessageBox.ShowDialogWarning("Mouse move outside control");
                    }
                    else
                    {
                        // Adds the draft on the first move so the row can draw it.
                        if (!this.Timeline.Timelines.Contains(this.addingModel))
                        {
                            this.Timeline.Timelines.Add(this.addingModel);
                        }

                        // Right of the press point: Start stays at the anchor and End tracks the
                        // pointer.
                        if ((this.startBlock.ToSeconds() < ((HourInDay)((List<object>)param)[1]).ToSeconds() && this.startPoint.X < ((Point)((List<object>)param)[0]).X) || this.startPoint.X < ((Point)((List<object>)param)[0]).X)
                        {
                            this.addingModel.Start = this.startBlock;
                            this.OnMouseMoveNext(((HourInDay)((List<object>)param)[1]));
                        }
                        else if ((this.startBlock.ToSeconds() > ((HourInDay)((List<object>)param)[1]).ToSeconds() || (this.startPoint.X > ((Point)((List<object>)param)[0]).X || (this.startBlock.ToSeconds() < ((HourInDay)((List<object>)param)[1]).ToSeconds() && this.startPoint.X < ((Point)((List<object>)param)[0]).X))))
                        {
                            this.addingModel.End = this.startBlock;
                            this.OnMouseMovePriveous((HourInDay)((List<object>)param)[1]);
                        }

                        // Reports the pointer position after each extension, as in OnMouseMove.
                        if (this.mouseMoveOutScrollBar != null)
                        {
                            this.mouseMoveOutScrollBar((Point)((List<object>)param)[0]);
                        }
                    }
                }
            }
            catch (StackOverflowException)
            {
            }
        }

        /// <summary>
        /// On mouse move to the next block
        /// </summary>
        /// <param name="time"> The time </param>
        private void OnMouseMoveNext(object time)
        {
            // Set the start time to end
            this.addingModel.End = new HourInDay(((HourInDay)time).ToSeconds());
        }

        /// <summary>
        /// On mouse move to the prive block
        /// </summary>
        /// <param name="time"> The time </param>
        private void OnMouseMovePriveous(object time)
        {
            // Set the end time to start
            this.addingModel.Start = new HourInDay(((HourInDay)time).ToSeconds());
        }
        #endregion

        #region On Mouse Up
        #region Mouse Up On Header
        /// <summary>
        /// Mouse up on header
        /// </summary>
        public void OnMouseUpHeader()
        {
            // Only acts when the draft is actually in the row, i.e. at least one move happened.
            if (this.Timeline.Timelines != null && this.Timeline.Timelines.Contains(this.addingModel))
            {
                // The draft is removed and no edit form is opened, so releasing over the header
                // discards the drag.
                this.RemoveCurrentBlock();
                // A new collection instance is assigned so bindings pick up the removal.
                this.Timeline.Timelines = new ObservableCollection<TimeBlockModel>(this.Timeline.Timelines);
                // Resets drag fields, sweeps unregistered blocks and unhooks the global mouse-up.
                this.EndCreateBlock();
            }
        }
        #endregion

        /// <summary>
        /// Mouse up
        /// </summary>
        /// <param name="param"> The parameter</param>
        public void OnMouseUp(object param)
        {
            // Any exception, such as a null or malformed parameter, falls through to the catch,
            // which still ends the drag.
            try
            {
                // Item 1 is the hour under the pointer at release.
                HourInDay endTime = (HourInDay)((List<object>)param)[1];
                // First branch: a drag started here and has a draft.
                if (this.previousHour != null && endTime != null && this.addingModel != null && !this.VerifyBlockOverride(this.addingModel))
                {
                    // The form opens only when the draft was added by a move; a click without
                    // movement opens nothing.
                    if (this.Timeline.Timelines.Contains(this.addingModel))
                    {
                        if (this.Timeline.Timelines != null && this.Timeline.Timelines.Contains(this.addingModel))
                        {
                            this.RemoveCurrentBlock();
                        }

                        // The draft is taken out of the row before the form opens, so the form
                        // receives it as a new block to add rather than one already present.
                        TimelineBlockClickedParameter parameter = new TimelineBlockClickedParameter(Operator.Add, this.Timeline.Timelines, this.addingModel);
                        // Modal; the Add operation reaches the row only if the popup raises
                        // BlockUpdated, handled in OnBlockUpdated.
                        this.ShowEditForm(parameter);
                    }
                }
                else if (this.previousHour != null && endTime != null && this.addingModel != null && this.VerifyBlockOverride(this.addingModel) && this.previousHour.ToMinutes() != endTime.ToMinutes())
                {
                    // Override branch: the draft is removed and the row refreshed without opening
                    // a form, and only if press and release are in different minutes.
                    if (this.Timeline.Timelines != null && this.Timeline.Timelines.Contains(this.addingModel))
                    {
                        this.RemoveCurrentBlock();
                    }

                    // Reassigning a new collection instance refreshes the row display.
                    this.Timeline.Timelines = new ObservableCollection<TimeBlockModel>(this.Timeline.Timelines);
                }
                else if (Global.CurrentRowActive != null && Global.CurrentRowActive != this.RowID && this.mouseUpOutsideRow != null)
                {
                    // This row did not own the drag, so the release is passed to whoever handles
                    // releases for the owning row.
                    this.mouseUpOutsideRow(param);
                }

                // Runs on every path so drag state and the global hook never outlive the release.
                this.EndCreateBlock();
            }
            catch (Exception)
            {
                // Cleanup also runs when the release handling throws.
                this.EndCreateBlock();
            }
        }

        /// <summary>
        /// OnMouseUpInRowOther
        /// </summary>
        /// <param name="param"> The parameter</param>
        public void OnMouseUpInRowOther(object param)
        {
            // Release variant for when the pointer is over a different row; unlike OnMouseUp it
            // never forwards the release.
            try
            {
                // Cast failures on the parameter are caught below and still end the drag.
                HourInDay endTime = (HourInDay)((List<object>)param)[1];
                // Also requires press and release in different minutes, so a release in the same
                // minute as the press never opens the form.
                if (this.previousHour != null && endTime != null && this.previousHour.ToMinutes() != endTime.ToMinutes() && this.addingModel != null && !this.VerifyBlockOverride(this.addingModel))
                {
                    if (this.Timeline.Timelines.Contains(this.addingModel))
                    {
                        if (this.Timeline.Timelines != null && this.Timeline.Timelines.Contains(this.addingModel))
                        {
                            this.RemoveCurrentBlock();
                        }

                        TimelineBlockClickedParameter parameter = new TimelineBlockClickedParameter(Operator.Add, this.Timeline.Timelines, this.addingModel);
                        this.ShowEditForm(parameter);
                    }
                }
                else if (this.previousHour != null && endTime != null && this.addingModel != null && this.VerifyBlockOverride(this.addingModel) && this.previousHour.ToMinutes() != endTime.ToMinutes())
                {
                    if (this.Timeline.Timelines != null && this.Timeline.Timelines.Contains(this.addingModel))
                    {
                        this.RemoveCurrentBlock();
                    }

                    this.Timeline.Timelines = new ObservableCollection<TimeBlockModel>(this.Timeline.Timelines);
                }

                // Always ends the drag, whichever branch ran.
                this.EndCreateBlock();
            }
            catch (Exception)
            {
                this.EndCreateBlock();
            }
        }

        /// <summary>
        /// MouseUpOutSideForm
        /// </summary>
        /// <param name="p"> Position of mouse</param>
        public void MouseUpOutSideForm(Point p)
        {
            // Called when the global hook sees a release outside the bounds; the draft is
            // discarded without a form.
            this.RemoveCurrentBlock();
            this.Timeline.Timelines = new ObservableCollection<TimeBlockModel>(this.Timeline.Timelines);
            this.EndCreateBlock();
        }

        /// <summary>
        /// Reset value
        /// </summary>
        private void EndCreateBlock()
        {
            // Clears the fields that move and up handlers check, so later events no longer treat a
            // drag as in progress.
            this.addingModel = null;
            this.previousHour = null;
            // Removes every block still marked unregistered; the ToList snapshot lets the loop
            // remove items from the collection it filtered.
            this.Timeline.Timelines.Where(p => p.IsRegisterEvent == false).ToList().ForEach(p => this.Timeline.Timelines.Remove(p));
            // Pairs with the subscription made in OnMouseDown.
            MouseHook.OnMouseUp -= this.MouseHook_OnMouseUp;
        }

        #endregion

        /// <summary>
        /// Fires mouse left clicked command
        /// </summary>
        /// <param name="time"> The time. </param>
        protected void OnMouseLeftClicked(object time)
        {
            // Selects the row; the clicked time is not used.
            this.OnRowSelected();
        }
        #region Mouse Double Click
        /// <summary>
        /// Fires mouse double clicked command
        /// </summary>
        /// <param name="param"> The parameter </param>
        protected void OnMouseDoubleClicked(object param)
        {
            // A leftover draft from a drag is removed before any editing starts.
            if (this.addingModel != null && this.Timeline.Timelines.Contains(this.addingModel))
            {
                this.Timeline.Timelines.Remove(this.addingModel);
            }

            // The draft, if any, is tagged with this row's target before use.
            if (this.addingModel != null)
            {
                this.addingModel.ControlTargetID = this.ControlTargetID;
            }

            // Which branch runs depends on the parameter's runtime type; any other type does
            // nothing beyond the cleanup above.
            TimelineBlockClickedParameter parameter = null;
            // An existing block was clicked: blocks matching the draft's span are removed, the
            // parameter is unwrapped, and the form opens for it.
            if (param is TimelineBlockClickedParameter)
            {
                // The lambda checks addingModel for null itself, so with no draft nothing is
                // removed.
                this.Timeline.Timelines.Where(p => this.addingModel != null && p.Start == this.addingModel.Start && p.End == this.addingModel.End).ToList().ForEach(p => this.Timeline.Timelines.Remove(p));
                // Replaces a view-level block with its Info model in the same parameter object
                // before the form receives it.
                this.RefineBlockClickedCommandParam(param);
                this.ShowEditForm((TimelineBlockClickedParameter)param);
            }
            else if (param is HourInDay)
            {
                // Empty time was clicked: a new unregistered draft starts at that hour.
                this.addingModel = this.CreateDefaultBlockModel(false);
                this.addingModel.Start = (HourInDay)param;
                this.addingModel.ControlTargetID = this.ControlTargetID;
                // Unless one-shot blocks are allowed, End equals Start; otherwise End keeps
                // whatever CreateDefaultBlockModel set.
                if (!this.IsAllowAddPlayOneShot)
                {
                    this.addingModel.End = (HourInDay)param;
                }

                // Any block whose Start and End compare equal to the new draft is removed before
                // the form opens.
                this.Timeline.Timelines.Where(p => p.Start == this.addingModel.Start && p.End == this.addingModel.End).ToList().ForEach(p => this.Timeline.Timelines.Remove(p));
                parameter = new TimelineBlockClickedParameter(Operator.Add, this.Timeline.Timelines, this.addingModel);
                this.ShowEditForm(parameter, this.IsAllowAddPlayOneShot);
            }
            else if (param == null)
            {
                // Called through ShowNewBlock; a leftover draft's matching blocks are cleared
                // first.
                if (this.addingModel != null)
                {
                    this.Timeline.Timelines.Where(p => p.Start == this.addingModel.Start && p.End == this.addingModel.End).ToList().ForEach(p => this.Timeline.Timelines.Remove(p));
                }

                // Uses the default true argument, unlike the drag and double-click drafts, so
                // EndCreateBlock does not sweep this block.
                TimeBlockModel block = this.CreateDefaultBlockModel();
                // Start is left null so the form opens with no preset time.
                block.Start = null;
                block.ControlTargetID = this.ControlTargetID;
                parameter = new TimelineBlockClickedParameter(Operator.Add, this.Timeline.Timelines, block);
                this.ShowEditForm(parameter);
            }
        }

        /// <summary>
        /// Show edit form
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <param name="isOneShotPlay">
        /// isOneShotPlay
        /// </param>
        protected void ShowEditForm(TimelineBlockClickedParameter parameter, bool isOneShotPlay = false)
        {
            // Subscribers run before TotalBlockCurrentProgram is copied into the popup.
            if (this.getTotalBlocks != null)
            {
                this.getTotalBlocks();
            }

            // The popup always receives the live collection of this row, overriding whatever the
            // caller put into Blocks.
            parameter.Blocks = this.Timeline.Timelines;
            EditProgramStepPopupView editForm = new EditProgramStepPopupView();
            // The popup view model gets this row as its owner and the program-wide block total.
            EditProgramStepPopupViewModel viewModel = new EditProgramStepPopupViewModel(parameter, this, isOneShotPlay) { TotalBlockCurrentProgram = this.TotalBlockCurrentProgram };
            // Edits made in the popup come back through BlockUpdated and are applied by
            // OnBlockUpdated.
            viewModel.BlockUpdated += this.OnBlockUpdated;
            editForm.DataContext = viewModel;
            // EditForm_Closing runs before ShowDialog returns and registers the draft.
            editForm.Closing += this.EditForm_Closing;
            // Blocks until the popup closes, so callers such as OnMouseUp call EndCreateBlock only
            // after editing ends.
            editForm.ShowDialog();

            // Clears drag state again after the dialog, so a drag cannot continue from a closed
            // form.
            this.addingModel = null;
            this.previousHour = null;
        }

        /// <summary>
        /// Edit form closing
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        private void EditForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Marking the draft registered exempts it from the IsRegisterEvent sweep in
            // EndCreateBlock if it is in the row by then.
            this.previousHour = null;
            if (this.addingModel != null)
            {
                // Only the draft is flagged; blocks already in the row are not touched.
                this.addingModel.IsRegisterEvent = true;
            }

            this.addingModel = null;
        }

        /// <summary>
        /// Block updated
        /// </summary>
        /// <param name="sender"> The sender. </param>
        /// <param name="e"> The e. </param>
        protected void OnBlockUpdated(object sender, TimelineBlockEventArg e)
        {
            // Applies one popup result to the row; every case, Quit included, then refreshes the
            // collection below.
            switch (e.Operator)
            {
                case Operator.Add:
                    // New Ids are one above the current maximum, or 1 for an empty row; with Ids
                    // 1, 2 and 5 the new block gets 6.
                    e.BlockData.Id = this.Timeline.Timelines.Count == 0 ? 1 : this.Timeline.Timelines.Max(p => p.Id) + 1;
                    this.Timeline.Timelines.Add(e.BlockData);
                    break;

                case Operator.Edit:
                case Operator.Delete:
                    // Edit and Delete both locate the target by Id.
                    this.UpdateOrDeleteBlockInfo(e.BlockData, e.Operator);
                    break;

                // Quit changes no block but still refreshes.
                case Operator.Quit:
                    break;
            }

            // Refresh timeline, this code will fire the INPC event
            this.Timeline.Timelines = new ObservableCollection<TimeBlockModel>(this.Timeline.Timelines);
            // Only a popup view model sender gets the refreshed, sortable copy of the blocks back,
            // so its list matches the row.
            if (sender is EditProgramStepPopupViewModel)
            {
                ((EditProgramStepPopupViewModel)sender).Blocks = new SortableObservableCollection<TimeBlockModel>(this.Timeline.Timelines);
            }
        }

        /// <summary>
        /// Update or Delete block
        /// </summary>
        /// <param name="blockToUpdate">
        /// The blockToUpdate.
        /// </param>
        /// <param name="op">
        /// The op.
        /// </param>
        protected void UpdateOrDeleteBlockInfo(TimeBlockModel blockToUpdate, Operator op)
        {
            // Uses the first block with the same Id; if Ids repeat, later matches are ignored.
            TimeBlockModel currentBlock = null;
            foreach (TimeBlockModel block in this.Timeline.Timelines)
            {
                // Matching is by Id only, not by reference or time span.
                if (blockToUpdate.Id == block.Id)
                {
                    currentBlock = block;
                    break;
                }
            }

            // An unknown Id leaves the row unchanged with no error.
            if (currentBlock != null)
            {
                if (op == Operator.Edit)
                {
                    // Edit copies only Start and End; other properties of the stored block are
                    // left as they are.
                    currentBlock.Start = blockToUpdate.Start;
                    currentBlock.End = blockToUpdate.End;
                }
                else if (op == Operator.Delete)
                {
                    // Delete removes the stored instance, which may be a different object from
                    // blockToUpdate.
                    this.Timeline.Timelines.Remove(currentBlock);
                }
            }
        }

        /// <summary>
        /// Refine block clicked command parameter
        /// </summary>
        /// <param name="param"> The param. </param>
        protected void RefineBlockClickedCommandParam(object param)
        {
            // Mutates the given parameter in place; parameters of any other type are ignored.
            TimelineBlockClickedParameter blockParam = null;
            if (param is TimelineBlockClickedParameter)
            {
                blockParam = (TimelineBlockClickedParameter)param;
                // When CurrentBlock is an ITimelineBlock, its Info replaces it; other block types
                // pass through unchanged.
                if (blockParam != null && blockParam.CurrentBlock is ITimelineBlock)
                {
                    blockParam.CurrentBlock = ((ITimelineBlock)blockParam.CurrentBlock).Info;
                }
            }
        }

        /// <summary>
        /// Show edit form for new block
        /// </summary>
        public void ShowNewBlock()
        {
            // A null parameter takes the branch that opens the form for a registered block with no
            // start time.
            this.OnMouseDoubleClicked(null);
        }

        /// <summary>
        /// Remove current block
        /// </summary>
        private void RemoveCurrentBlock()
        {
            // Removing a draft that is absent or null leaves the collection as it is.
            this.Timeline.Timelines.Remove(this.addingModel);
        }
        #endregion

        #endregion

        #endregion
    }
}
