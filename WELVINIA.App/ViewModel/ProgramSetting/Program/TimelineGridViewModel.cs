/*
 * Holds one group of timeline rows for the program-setting screen and lets each subclass choose
 * the row count, header, row type and one-shot rule. Rows are built lazily the first time Rows is
 * read. At that moment StartTime, IsProgramSettingView and IsAllowAddPlayOneShot are copied into
 * each row, and the grid subscribes to each row's events. The grid re-raises those events through
 * its own events, so a listener subscribes once per grid. Settings hands ScheduleTimeline objects
 * to rows by index, and AllProgram flattens every row's blocks back out, tagged with the row's
 * name.
 */
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.MVVM;
using System;
using System.Linq;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Domain;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.App.Model;

namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    /// <summary>
    /// A view model that represents an entire timeline grid consisting of
    /// a header column followed by a timeline rows.
    /// </summary>
    public abstract class TimelineGridViewModel : ViewModelBase
    {
        #region Fields
        private int duration;
        private HourInDay startTime;
        /// <summary>
        /// Only ever written here; the setter pushes each new value on to every row.
        /// </summary>
        private bool isMouseLeftPress;
        #endregion
        #region Private Method
        #region [Event Fired from TimelineRowViewModel]

        /// <summary>
        /// Each row_ handler is attached to every row and re-raises that row's event unchanged
        /// through the matching grid event. It does nothing when the grid event has no listener.
        /// </summary>
        private void row_MouseMoveOutScrollBar(Point obj)
        {
            if (MouseMoveOutScrollBar != null)
            {
                MouseMoveOutScrollBar(obj);
            }
        }
        private void row_GetTotalBlocks()
        {
            if (GetTotalBlocks != null)
            {
                GetTotalBlocks();
            }
        }
        
        private void row_MouseMoveOutSideRow(object time)
        {
            if (MouseMoveOutSideRow != null)
            {
                MouseMoveOutSideRow(time);
            }
        }

        private void row_MouseUpOutsideRow(object time)
        {
            if (MouseUpOutsideRow != null)
            {
                MouseUpOutsideRow(time);
            }
        }

        private void row_RowSelected(object sender, EventArgs e)
        {
            if (RowSelected != null)
            {
                this.RowSelected(sender, e);
            }
        }


        #endregion

        private void PopulateSetting()
        {

            // Pairs settings and rows by index, up to the shorter of the two. For example, with 10
            // rows and 3 settings, rows 0 to 2 get a timeline and rows 3 to 9 keep their current
            // one; extra settings are ignored.
            for (int i = 0; i < Rows.Count; i++)
            {
                if (settings.Count > i)
                {
                    Rows[i].Timeline = settings[i];
                }
            }

        }
        #endregion
        #region Event
        public event EventHandler<EventArgs> RowSelected;
        public event MouseUpEventHandler MouseUpOutsideRow;
        public event MouseUpEventHandler MouseMoveOutSideRow;
        public event Action<Point> MouseMoveOutScrollBar;


        public event Action GetTotalBlocks;
        #endregion
        #region Properties

        public abstract string RowHeader { get; set; }

        protected abstract TimelineRowViewModel CreateDefaultTimelineRowByGrid();

        /// <summary>
        /// Builds a new list on each read, with one entry for every block in each row's
        /// Timeline.Timelines, tagged with the row's current DisplayName. Renaming a row therefore
        /// changes the RowName seen by later reads.
        /// </summary>
        public ICollection<SettingProgramInfo> AllProgram
        {
            get
            {
                List<SettingProgramInfo> SettingTimelines = new List<SettingProgramInfo>();
                foreach (TimelineRowViewModel row in Rows)
                {
                    foreach (TimeBlockModel block in row.Timeline.Timelines)
                    {
                        SettingTimelines.Add(new SettingProgramInfo()
                        {
                            SettingInfo = block,
                            RowName = row.DisplayName
                        });
                    }
                }
                return SettingTimelines;
            }
        }

        /// <summary>
        /// Only Duration and StartTime are set here and Rows is not touched. Values set after
        /// construction but before Rows is first read still reach the rows.
        /// </summary>
        public TimelineGridViewModel()
        {

            Duration = 15;
            StartTime = new HourInDay();
        }
        /// <summary>
        /// Copied into each row only when Rows is first built, so it must be set before then to
        /// take effect.
        /// </summary>
        public bool IsProgramSettingView { get; set; }

        public virtual string ColumnHeader
        {
            get
            {
                return "名称";
            }
        }


        public virtual string Background
        {
            get =>"#50baef";
        }

        public virtual int RowCount
        {
            get { return 1; }
        }

        protected virtual bool IsAllowAddPlayOneShot
        {
            get { return true; }
        }

        public int Duration
        {
            get { return this.duration; }
            set
            {
                this.SetProperty(ref this.duration, value, "Duration");
            }
        }

        /// <summary>
        /// Changing StartTime after the rows exist does not update them, because each row received
        /// the value when it was created.
        /// </summary>
        public HourInDay StartTime
        {
            get { return this.startTime; }
            set
            {
                this.SetProperty(ref this.startTime, value, "StartTime");
            }
        }

        /// <summary>
        /// The Rows getter creates the collection when it is missing, so this check always passes
        /// and setting this property forces the rows to be built.
        /// </summary>
        public bool IsMouseLeftPress
        {
            set
            {
                isMouseLeftPress = value;
                if (Rows != null)
                {
                    foreach (TimelineRowViewModel item in Rows)
                    {
                        item.IsMouseLeftPress = value;
                    }
                }
            }
        }

        private ObservableCollection<TimelineRowViewModel> rows;
        private ICommand mouseUpCommand;
        private IList<ScheduleTimeline> settings;

        /// <summary>
        /// Gets the collection of TimelineRowViewModels that belong
        /// to this grid.
        /// </summary>
        public ObservableCollection<TimelineRowViewModel> Rows
        {
            get
            {
                if (this.rows == null)
                {
                    this.rows = new ObservableCollection<TimelineRowViewModel>();

                    // RowCount and RowHeader are read from the subclass on every pass of this
                    // loop.
                    for (int i = 0; i < RowCount; i++)
                    {
                        TimelineRowViewModel row = CreateDefaultTimelineRowByGrid();
                        // With RowCount 10 and header H, names run "H 1" to "H 10". With RowCount
                        // 1 the name is "H " with a trailing space and no number.
                        row.DisplayName = RowHeader + " " + ((RowCount != 1) ? (i + 1).ToString() : (string.Empty));
                        row.RowSelected += new EventHandler<EventArgs>(row_RowSelected);
                        row.MouseUpOutsideRow += new MouseUpEventHandler(row_MouseUpOutsideRow);
                        row.MouseMoveOutSideRow += new MouseUpEventHandler(row_MouseMoveOutSideRow);
                        row.GetTotalBlocks +=new Action(row_GetTotalBlocks);
                        row.MouseMoveOutScrollBar += new Action<Point>(row_MouseMoveOutScrollBar);
                        row.IsAllowAddPlayOneShot = IsAllowAddPlayOneShot;
                        // Takes a new GUID, upper-cases it and strips its hyphens, giving each row
                        // a 32-character hex ID.
                        row.RowID = System.Guid.NewGuid().ToString().ToUpper().Replace("-", "");
                        // The 1-based position of the row within this grid.
                        row.ControlTargetID = i + 1;
                        row.StartTime = StartTime;
                        row.IsProgramSettingView = IsProgramSettingView;

                        this.rows.Add(row);
                    }
                }

                return rows;
            }
        }

        #endregion

        /// <summary>
        /// Sets the settings for the grid.  The number
        /// of settings should be equal to the number of
        /// rows in the grid, and should appear in the
        /// same order as the rows in the grid.
        /// </summary>
        public IList<ScheduleTimeline> Settings
        {
            get { return this.settings; }
            set
            {
                // Rows are filled right after the value is stored, which also builds Rows if
                // needed. When Rows is non-empty, a null value would throw at settings.Count in
                // PopulateSetting, so pass an empty list instead.
                this.SetProperty(ref this.settings, value, "Setting");
                PopulateSetting();
            }
        }

        #region Command

        /// <summary>
        /// Gets a command used to provide a callback for mouse up on head column.
        /// </summary>
        public ICommand MouseUpCommand
        {
            get
            {
                if (this.mouseUpCommand == null)
                    this.mouseUpCommand = new DelegateCommand(param => this.MouseUpOverHeader());

                return this.mouseUpCommand;
            }
        }
        #endregion
        #region Functions

        /// <summary>
        /// Raises MouseUpOutsideRow with null in place of a time. This is the same event the rows
        /// use when the mouse is released outside them.
        /// </summary>
        public void MouseUpOverHeader()
        {
            if (MouseUpOutsideRow!=null)
            {
                this.MouseUpOutsideRow(null);
            }
        }

        /// <summary>
        /// Renames rows by position from data.ExternalControlOutputNames, whatever the grid
        /// subclass. That list must hold at least Rows.Count entries. A null data leaves the names
        /// unchanged, and reading Rows builds the rows if they do not yet exist.
        /// </summary>
        public void LoadRowHeader(WELVINIASystemSetting data)
        {
            if (Rows.Count > 0 && data != null)
            {
                for (int i = 0; i < Rows.Count; i++)
                {
                    Rows[i].DisplayName = data.ExternalControlOutputNames[i].Name;
                }
            }
        }
        #endregion
    }
}
