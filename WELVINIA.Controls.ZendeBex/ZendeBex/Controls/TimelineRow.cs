/*
 * Draws one horizontal timeline row on a Canvas: a grid of time slots, one block control per
 * scheduled time block, a green marker for the row's start time and a red marker for the end point
 * of a block being added. The row width follows the slot count, and x positions are scaled from
 * seconds against that width. Changes to Schedules, Duration or StartTime rebuild all blocks
 * through UpdateBlocks, while collection and item notifications add, move or remove single blocks.
 * The blocks dictionary maps each model to its control so later updates can find the control to
 * move or remove.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using FrameworkResources = WELVINIA.Framework.Resources.Properties.Resources;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using System;
using System.Linq;

namespace WELVINIA.Controls.ZendeBex.Controls
{
    public class TimelineRow : Canvas
    {
        #region local variable

        /// <summary>
        /// Green start-time marker; each DrawStartPoint call replaces it rather than moving it.
        /// </summary>
        private Line line;
        /// <summary>
        /// Keyed by model, and holds controls for child models as well as top-level ones, so
        /// RemoveBlock and the property change handler can find either kind.
        /// </summary>
        private readonly Dictionary<TimeBlockModel, DefaultTimelineBlockControl> blocks;
        /// <summary>
        /// Red marker for the adding block's end point; null while no end point is set.
        /// </summary>
        private Line endPointLine;

        #endregion local variable

        #region Constructor

        public TimelineRow()
        {
            // Initial width only; DrawSlots overwrites it from the slot count.
            this.Width = 500;
            this.Height = Utilities.RowHeight;
            this.blocks = new Dictionary<TimeBlockModel, DefaultTimelineBlockControl>();
        }

        #endregion Constructor

        #region dependency properties
        
        public static readonly DependencyProperty ClickedBlockCommandProperty = DependencyProperty.Register(
           "ClickedBlockCommand", typeof(ICommand), typeof(TimelineRow),
           new PropertyMetadata(null));

        public ICommand ClickedBlockCommand
        {
            get { return (ICommand)GetValue(ClickedBlockCommandProperty); }
            set { SetValue(ClickedBlockCommandProperty, value); }
        }

        /// <summary>
        /// Minutes per slot, default 60; DrawSlots divides the day's minutes by it, so it must be
        /// positive.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration"
            , typeof(int), typeof(TimelineRow), new FrameworkPropertyMetadata(60, OnDurationChanged)
            { BindsTwoWayByDefault = true });

        public int Duration
        {
            get { return (int)GetValue(DurationProperty); }
            // Bindings write through SetValue and reach this setter only via OnDurationChanged;
            // setting the same value again here raises no second callback. Child models are
            // refreshed with GetChilds before UpdateBlocks, because the rebuild draws a model's
            // children when it has any.
            set
            {
                SetValue(DurationProperty, value);
                if (Schedules != null)
                {
                    foreach (var blockItem in Schedules)
                    {
                        if (blockItem != null)
                            blockItem.GetChilds();
                    }
                }
                this.UpdateBlocks();
            }
        }

        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime"
            , typeof(HourInDay), typeof(TimelineRow), new FrameworkPropertyMetadata(new HourInDay(), OnStartTimeChanged)
            { BindsTwoWayByDefault = true });

        public HourInDay StartTime
        {
            get { return (HourInDay)GetValue(StartTimeProperty); }
            // Same refresh-then-rebuild sequence as Duration.
            set
            {
                SetValue(StartTimeProperty, value);
                if (Schedules != null)
                {
                    foreach (var blockItem in Schedules)
                    {
                        if (blockItem != null)
                            blockItem.GetChilds();
                    }
                }
                this.UpdateBlocks();
            }
        }

        /// <summary>
        /// The default collection instance is shared by every row that has no Schedules assigned.
        /// </summary>
        public static DependencyProperty SchedulesProperty = DependencyProperty.Register("Schedules"
            , typeof(ObservableCollection<TimeBlockModel>), typeof(TimelineRow)
            , new FrameworkPropertyMetadata(new ObservableCollection<TimeBlockModel>(), OnSchedulesChanged));

        public ObservableCollection<TimeBlockModel> Schedules
        {
            get { return (ObservableCollection<TimeBlockModel>)GetValue(SchedulesProperty); }
            // Refreshes the children of each non-null item, then rebuilds every block.
            set
            {
                SetValue(SchedulesProperty, value);
                foreach (var blockItem in value)
                {
                    if (blockItem != null)
                        blockItem.GetChilds();
                }
                this.UpdateBlocks();
            }
        }

        /// <summary>
        /// Null by default, which means no end point marker is drawn.
        /// </summary>
        public static DependencyProperty AddingBlockEndPointProperty = DependencyProperty.Register("AddingBlockEndPoint"
            , typeof(HourInDay), typeof(TimelineRow)
            , new FrameworkPropertyMetadata(null, OnAddingBlockEndPointChanged));

        public HourInDay AddingBlockEndPoint
        {
            get { return (HourInDay)GetValue(AddingBlockEndPointProperty); }
            set
            {
                SetValue(AddingBlockEndPointProperty, value);
                this.DrawEndPoint();
            }
        }

        /// <summary>
        /// Setting this redraws the start marker, which takes its position from
        /// StartTimeTimelineRow rather than from this value.
        /// </summary>
        public static DependencyProperty AddingBlockStartPointProperty = DependencyProperty.Register("AddingBlockStartPoint"
            , typeof(HourInDay), typeof(TimelineRow)
            , new FrameworkPropertyMetadata(null, OnAddingBlockStartPointChanged));

        public HourInDay AddingBlockStartPoint
        {
            get { return (HourInDay)GetValue(AddingBlockStartPointProperty); }
            set
            {
                SetValue(AddingBlockStartPointProperty, value);
                this.DrawStartPoint();
            }
        }
        #endregion dependency properties

        /// <summary>
        /// Routes the new collection through the CLR setter so blocks are rebuilt, then listens for
        /// later adds and removes.
        /// </summary>
        private static void OnSchedulesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineRow)sender).Schedules = (ObservableCollection<TimeBlockModel>)e.NewValue;
            (((TimelineRow)sender).Schedules).CollectionChanged += ((TimelineRow)sender).Schedules_CollectionChanged;
        }

        /// <summary>
        /// On Remove, detaches the item handler and removes the controls for the item's children
        /// and for the item itself. On Add, only subscribes to the item's PropertyChanged; its
        /// control is created by EntityViewModelPropertyChanged on the first property change. Other
        /// actions such as Reset or Replace are ignored.
        /// </summary>
        public void Schedules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Items are cast to BindableBase, so every removed item must derive from it.
                foreach (var item in e.OldItems)
                {
                    ((BindableBase)item).PropertyChanged -= EntityViewModelPropertyChanged;
                    var model = item as TimeBlockModel;
                    if (model != null && model.Childs != null)
                    {
                        foreach (var child in model.Childs)
                            this.RemoveBlock(child);
                    }
                    this.RemoveBlock(model);
                }
            }
            else
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (var item in e.NewItems)
                    {
                        ((BindableBase)item).PropertyChanged += EntityViewModelPropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Null or unknown models have no effect, so a second removal of the same model does
        /// nothing.
        /// </summary>
        private void RemoveBlock(TimeBlockModel model)
        {
            DefaultTimelineBlockControl block;
            if (model != null && this.blocks.TryGetValue(model, out block))
            {
                this.Children.Remove(block.WpfObject);
                this.blocks.Remove(model);
            }
        }

        /// <summary>
        /// The sender must be a TimeBlockModel. For a known model, an IsRegisterEvent change to
        /// true registers the control's events, and any other property change rebinds and
        /// repositions the control. For an unknown model, a new control with a tooltip is created,
        /// added to the canvas and positioned.
        /// </summary>
        private void EntityViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var entityViewModel = (TimeBlockModel)sender;
            if (entityViewModel != null && this.blocks.ContainsKey(entityViewModel))
            {
                if (e.PropertyName == "IsRegisterEvent" && entityViewModel.IsRegisterEvent == true)
                {
                    this.blocks[entityViewModel].RegisterEvents();
                }
                else
                {
                    this.blocks[entityViewModel].CreateBindingForObject();
                    this.blocks[entityViewModel].UpdateBlockLocation();
                }
            }
            else
            {
                DefaultTimelineBlockControl block = new DefaultTimelineBlockControl(this, entityViewModel.IsRegisterEvent)
                {
                    Info = entityViewModel,
                    ToolTip = this.BuilToolTip(entityViewModel),
                };
                this.blocks.Add(entityViewModel, block);
                this.Children.Add(block.WpfObject);
                block.UpdateBlockLocation();
            }
        }

        #region dependency property changed

        private static void OnAddingBlockStartPointChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineRow)sender).AddingBlockStartPoint = (HourInDay)e.NewValue;
        }

        private static void OnAddingBlockEndPointChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineRow)sender).AddingBlockEndPoint = (HourInDay)e.NewValue;
        }

        private static void OnDurationChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineRow)sender).Duration = (int)e.NewValue;
        }

        private static void OnStartTimeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((TimelineRow)sender).StartTime = (HourInDay)e.NewValue;
        }

        #endregion dependency property changed

        #region local methods

        /// <summary>
        /// Rebuilds from scratch: clearing Children also removes the grid and markers, so slots and
        /// the start marker are drawn again at the end. A model with children gets one control per
        /// child, each using the parent's IsRegisterEvent and tooltip; a model without children
        /// gets its own control without a tooltip. The ContainsKey check skips a model that already
        /// has a control, such as the same instance listed twice.
        /// </summary>
        private void UpdateBlocks()
        {
            this.Children.Clear();
            this.blocks.Clear();

            for (int i = 0; i < Schedules.Count; i++)
            {
                if ((Schedules[i].Childs != null) && (Schedules[i].Childs.Count > 0))
                {
                    foreach (var item in Schedules[i].Childs)
                    {
                        DefaultTimelineBlockControl itemBlock = new DefaultTimelineBlockControl(this, Schedules[i].IsRegisterEvent)
                        {
                            Info = item,
                            ToolTip = this.BuilToolTip(Schedules[i])
                        };
                        this.blocks.Add(item, itemBlock);
                        this.Children.Add(itemBlock.WpfObject);
                        itemBlock.UpdateBlockLocation();
                    }
                }
                else
                {
                    if (!this.blocks.ContainsKey(Schedules[i]))
                    {
                        DefaultTimelineBlockControl block = new DefaultTimelineBlockControl(this, Schedules[i].IsRegisterEvent)
                        {
                            Info = Schedules[i]
                        };
                        this.blocks.Add(Schedules[i], block);
                        this.Children.Add(block.WpfObject);
                        block.UpdateBlockLocation();
                    }
                }
            }

            // The start marker is added after the slot grid, so it renders on top of it.
            this.DrawSlots();
            this.DrawStartPoint();
        }

        /// <summary>
        /// Builds one line per field, each ending in a newline: start, end (or "--" when End is
        /// null), the volume label for volume blocks, and the audio source ID plus, for play-audio
        /// blocks, its name. Returns an empty string for a null model.
        /// </summary>
        private string BuilToolTip(TimeBlockModel info)
        {
            string infoString = string.Empty;
            if (info != null)
            {
                infoString += FrameworkResources.StartTime + " : " + info.Start;
                infoString += Environment.NewLine;
                if (info.End != null)
                    infoString += FrameworkResources.EndTime + " : " + info.End;
                else
                    infoString += FrameworkResources.EndTime + " : " + "-- ";
                infoString += Environment.NewLine;
                if (info is TimelineBlockModelVolumeControl)
                {
                    // Looks up the model's Volume in Volumes; a value outside 0 to 4 throws
                    // KeyNotFoundException.
                    infoString += FrameworkResources.LabelVolume + " : " + Volumes[((TimelineBlockModelVolumeControl)info).Volume];
                    infoString += Environment.NewLine;
                }
                if (info is TimeBlockModelWithAudioSource)
                {
                    AudioSource source = ((TimeBlockModelWithAudioSource)info).AudioSource;
                    if (source != null)
                    {
                        infoString += FrameworkResources.LabelAudioSrc + " : " + source.IDStr;
                        infoString += Environment.NewLine;
                        if (info is TimeBlockModelPlayAudioSource)
                        {
                            infoString += FrameworkResources.AudioSourceColumnName + " : " + source.Name;
                            infoString += Environment.NewLine;
                        }
                    }
                }
            }
            return infoString;
        }

        /// <summary>
        /// Builds a new dictionary on every access, mapping keys 0 to 4 to attenuation labels.
        /// </summary>
        public Dictionary<int, string> Volumes
        {
            get
            {
                Dictionary<int, string> values = new Dictionary<int, string>();
                values.Add(0, "");
                values.Add(1, "-5dB");
                values.Add(2, "-10dB");
                values.Add(3, "-20dB");
                values.Add(4, "-30dB");
                return values;
            }
        }
        private void UpdateDuration()
        {
            foreach (var blockControl in blocks)
            {
                blockControl.Value.UpdateBlockLocation();
            }
        }

        /// <summary>
        /// Width is SlotWidth times the day's minutes divided by Duration. If HourInDay.Max is 1440
        /// minutes and Duration is 60, that gives 24 slots and a width of 80 × 24 = 1920. The slot
        /// count passed to the grid geometry is truncated, while the width keeps the fraction.
        /// </summary>
        private void DrawSlots()
        {
            int previousSlotWidth = Utilities.SlotWidth;
            int durationPerSlot = this.Duration;

            Double slotTotalPerDay = (1.0 * HourInDay.Max.ToMinutes() / durationPerSlot);

            this.Width = previousSlotWidth * slotTotalPerDay;
            RowCellLineGeometry cellLine = new RowCellLineGeometry(previousSlotWidth, (int)slotTotalPerDay);

            this.Children.Add(cellLine);
        }

        /// <summary>
        /// Places the line at the offset of ChangeTime from StartTimes, scaled to the row width and
        /// truncated to an int; for example, an offset of 3600 seconds on a 1920-wide row covering
        /// 86400 seconds lands at x = 80.
        /// </summary>
        private void DrawStartPoint()
        {
            if (this.Children.Contains(line))
                this.Children.Remove(line);

            var startTimes = Framework.Domain.ProgramSetting.Program.StartTimeTimelineRow.StartTimes;
            var offsetTime = HourInDay.OffsetAsSeconds(Framework.Domain.ProgramSetting.Program.StartTimeTimelineRow.ChangeTime, startTimes);
            int pointToCenter = (int)(offsetTime * this.Width / HourInDay.Max.ToSeconds());
            this.line = CreateDefaultLine(pointToCenter, pointToCenter);
            this.line.ToolTip = "Start time : " + Framework.Domain.ProgramSetting.Program.StartTimeTimelineRow.ChangeTime;
            this.Children.Add(line);
        }

        /// <summary>
        /// A null end point removes the marker and clears the field. Otherwise the existing red
        /// line is moved instead of recreated, so repeated updates do not stack lines.
        /// </summary>
        private void DrawEndPoint()
        {
            if (AddingBlockEndPoint == null)
            {
                this.Children.Remove(endPointLine);
                this.endPointLine = null;
                return;
            }
            // Converts the end time to an x position with the same seconds-to-width ratio the
            // start marker uses.
            int secondsToEndPoint = (int)(AddingBlockEndPoint.ToSeconds() * this.Width / HourInDay.Max.ToSeconds());
            if (this.endPointLine == null)
            {
                this.endPointLine = CreateDefaultLine(secondsToEndPoint, secondsToEndPoint);
                this.endPointLine.Stroke = Brushes.Red;
                this.Children.Add(endPointLine);
            }
            else
            {
                this.endPointLine.X1 = this.endPointLine.X2 = secondsToEndPoint;
            }
        }

        /// <summary>
        /// Vertical line spanning the full row height; callers change the stroke colour as needed.
        /// </summary>
        private Line CreateDefaultLine(int x1, int x2)
        {
            Line line = new System.Windows.Shapes.Line();
            line.Stroke = System.Windows.Media.Brushes.Green;
            line.X1 = x1;
            line.X2 = x2;
            line.Y1 = 0;
            line.Y2 = this.Height;
            line.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            line.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            line.StrokeThickness = 1;
            return line;
        }
        #endregion local methods
    }
}
