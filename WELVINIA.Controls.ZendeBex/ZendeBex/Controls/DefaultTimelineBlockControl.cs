/*
 * Wraps a WPF Rectangle that draws one time block of a TimelineRow and keeps it in step with a
 * TimeBlockModel. Setting Info makes the model the rectangle's DataContext, so the bindings made
 * in the constructor place the block through StartTimeToLeftConverter and size it through
 * WidthBlockConverter, both fed with the parent row's Width. Hover dims the block, and while
 * Global.IsMouseLeftDown is set a move over it disables the rectangle until the window's next
 * mouse-up. A left double-click runs the parent's ClickedBlockCommand, and the tooltip text is
 * rebuilt from the model each time it opens.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WELVINIA.Controls.ZendeBex.Converter;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.Controls.ZendeBex.Controls
{
    public class DefaultTimelineBlockControl : BindableBase, ITimelineBlock
    {
        private readonly Rectangle realDisplay;

        #region Properties for moving, reszie ....

        /// <summary>
        /// Hit mode enumeration.
        /// </summary>
        private enum HitType
        {
            None,
            Body,
            /// <summary>
            /// SetHitType returns a two-letter value when the point is within 5 pixels of a
            /// vertical and a horizontal edge at once, and a one-letter value when it is near a
            /// single edge.
            /// </summary>
            UL,
            UR,
            LR,
            LL,
            L,
            R,
            T,
            B
        };

        /// <summary>
        /// Are we moving an object?
        /// </summary>
        private bool DragInProgress;

        /// <summary>
        /// Point where mouse was last seen.
        /// </summary>
        private Point LastPoint;

        /// <summary>
        /// Type of hit result for the mouse's current position.
        /// </summary>
        private HitType MouseHitType;

        #endregion

        private TimelineRow parent;

        private TimeBlockModel info;

        private string toolTip;

        /// <summary>
        /// Parent is assigned first because BindingCommand and CreateBindingForObject read it for
        /// the command, its parameter and the width binding source. With isRegisterEvent false the
        /// hover and press handlers are not attached and the block is drawn at 0.4 opacity, though
        /// the double-click binding and the tooltip are still added.
        /// </summary>
        public DefaultTimelineBlockControl(TimelineRow parent, bool isRegisterEvent = true)
        {
            this.parent = parent;
            realDisplay = new Rectangle();
            // Height is fixed to the row height; Left and Width come from the bindings.
            realDisplay.Height = Utilities.RowHeight;

            BindingTooltip();
            BindingCommand();
            CreateBindingForObject();

            if (isRegisterEvent)
            {
                RegisterEvents();
            }

            realDisplay.Opacity = isRegisterEvent ? 1 : 0.4;
        }


        #region MouseMgmt

        public void RegisterEvents()
        {
            // Calling this again subscribes each handler a second time.
            realDisplay.MouseUp += new MouseButtonEventHandler(handle_MouseUp);
            realDisplay.MouseLeave += new MouseEventHandler(realDisplay_MouseLeave);
            
            realDisplay.PreviewMouseMove += realDisplay_PreviewMouseMove;
        }

        void realDisplay_MouseLeave(object sender, MouseEventArgs e)
        {
            // Full opacity comes back after hover only when the left button is not down.
            if(!Global.IsMouseLeftDown)
            {
            realDisplay.Opacity = 1;
            }
        }

        void realDisplay_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // With the left button down, the block is disabled so it stops taking mouse input
            // while the pointer crosses it.
            if (Global.IsMouseLeftDown)
            {
                // Only the first such move, while the rectangle is still enabled, subscribes to
                // the window's PreviewMouseUp, so one press adds one handler; when the rectangle
                // is not hosted in a window, GetWindow gives null and no re-enable handler is
                // attached.
                if (realDisplay.IsEnabled)
                {
                    Window window = Window.GetWindow(realDisplay);
                    if (window != null) window.PreviewMouseUp += window_PreviewMouseUp;
                }
                ((Rectangle)sender).IsEnabled = false;
                return;
            }
            // Hover without a pressed button dims the block to 0.8 until MouseLeave resets it.
            realDisplay.Opacity = 0.8;
            
        }

        /// <summary>
        /// Removes itself before re-enabling the block, so the next press can subscribe again
        /// without stacking handlers.
        /// </summary>
        private void window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ((Window)sender).PreviewMouseUp -= window_PreviewMouseUp;
            realDisplay.IsEnabled = true;
        }

        void realDisplay_MouseEnter(object sender, MouseEventArgs e)
        {

        }


        /// <summary>
        /// Determine the mouse's current hit result based on its position.
        /// </summary>
        private HitType SetHitType(FrameworkElement rect, Point point)
        {
            // Bounds come from the block's Canvas position and rect's size, so point must be in
            // the parent's coordinates. For example, with left 100, top 0, width 50 and height 30,
            // the point (102, 28) is within 5 of both the left and the bottom edge and gives LL,
            // while (125, 15) gives Body.
            double left = Canvas.GetLeft(WpfObject);
            double top = Canvas.GetTop(WpfObject);
            double right = left + rect.Width;
            double bottom = top + rect.Height;

            // See if the hit was outside the rectangle.
            if (point.X < left) return HitType.None;
            if (point.X > right) return HitType.None;
            if (point.Y < top) return HitType.None;
            if (point.Y > bottom) return HitType.None;

            // Return the appropriate value.
            if (point.X - left < 5)
            {
                if (point.Y - top < 5) return HitType.UL;
                if (bottom - point.Y < 5) return HitType.LL;
                return HitType.L;
            }
            if (right - point.X < 5)
            {
                if (point.Y - top < 5) return HitType.UR;
                if (bottom - point.Y < 5) return HitType.LR;
                return HitType.R;
            }
            if (point.Y - top < 5) return HitType.T;
            if (bottom - point.Y < 5) return HitType.B;
            return HitType.Body;
        }

        /// <summary>
        /// Set the cursor appropriately for the current hit type.
        /// </summary>
        private void SetMouseCursor()
        {
            // Build the corresponding cursor names.
            Cursor desired_cursor = Cursors.Arrow;
            // Every edge and corner hit maps to the horizontal-resize cursor. The cursor is set on
            // the parent row, not on the block, and only when it differs.
            switch (MouseHitType)
            {
                case HitType.None:
                    desired_cursor = Cursors.Arrow;
                    break;

                case HitType.Body:
                    desired_cursor = Cursors.Hand;
                    break;

                case HitType.UL:
                case HitType.UR:
                case HitType.LR:
                case HitType.LL:
                case HitType.L:
                case HitType.R:
                case HitType.T:
                case HitType.B:
                    desired_cursor = Cursors.SizeWE;
                    break;
            }

            // Set the appropriate cursor.
            if (Parent.Cursor != desired_cursor) Parent.Cursor = desired_cursor;
        }


        private void handle_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // See what we've hit.
            MouseHitType = SetHitType(WpfObject, Mouse.GetPosition(Parent));
            if (MouseHitType == HitType.None) return;

            LastPoint = Mouse.GetPosition(Parent);
            DragInProgress = true;
        }

       

        private void handle_MouseMove(object sender, MouseEventArgs e)
        {
            // If we're not dragging, just display the appropriate cursor.
            if (!DragInProgress)
            {
                MouseHitType = SetHitType(WpfObject, Mouse.GetPosition(Parent));
                SetMouseCursor();
                e.Handled = true;
                return;
            }

            // See how much the mouse has moved.
            Point point = Mouse.GetPosition(Parent);
            double offset_x = point.X - LastPoint.X;
            double offset_y = point.Y - LastPoint.Y;

            // Get the rectangle's current position.
            double new_x = Canvas.GetLeft(WpfObject);
            double new_y = Canvas.GetTop(WpfObject);
            double new_width = WpfObject.Width;
            double new_height = WpfObject.Height;

            // Update the rectangle.
            switch (MouseHitType)
            {
                case HitType.Body:
                    new_x += offset_x;
                    new_y += offset_y;
                    break;
                case HitType.UL:
                    new_x += offset_x;
                    new_y += offset_y;
                    new_width -= offset_x;
                    new_height -= offset_y;
                    break;
                case HitType.UR:
                    new_y += offset_y;
                    new_width += offset_x;
                    new_height -= offset_y;
                    break;
                case HitType.LR:
                    new_width += offset_x;
                    new_height += offset_y;
                    break;
                case HitType.LL:
                    new_x += offset_x;
                    new_width -= offset_x;
                    new_height += offset_y;
                    break;
                case HitType.L:
                    new_x += offset_x;
                    new_width -= offset_x;
                    break;
                case HitType.R:
                    new_width += offset_x;
                    break;
                case HitType.B:
                    new_height += offset_y;
                    break;
                case HitType.T:
                    new_y += offset_y;
                    new_height -= offset_y;
                    break;
            }

            // Don't use negative width or height.
            if (new_width > 0 && new_height > 0)
            {
                // Update the object.
                Canvas.SetLeft(WpfObject, new_x);
                WpfObject.Width = new_width;

                // Save the mouse's new location.
                LastPoint = point;

                //Update DateTime
                CalculateBlockInfo();
            }

            e.Handled = true;
        }


        /// <summary>
        /// Re-enables the rectangle that raised the event.
        /// </summary>
        private void handle_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Stop dragging.
            ((Rectangle)sender).IsEnabled = true;
        }



        #endregion

        public FrameworkElement WpfObject
        {
            get { return realDisplay; }
        }

        public TimelineRow Parent
        {
            get { return parent; }
        }

        public TimeBlockModel Info
        {
            get
            {
                return info;
            }
            set
            {
                SetProperty(ref info, value);
                // The model as DataContext is what the HexaColor, Start, whole-model and EqualLeft
                // bindings from CreateBindingForObject resolve against.
                realDisplay.DataContext = info;

                // A block with a Start but no End is lifted to ZIndex 999, so it draws above
                // siblings with a lower ZIndex.
                if (info.Start != null && info.End == null)
                {
                    realDisplay.SetValue(Panel.ZIndexProperty, 999);
                }
                // Fill is also assigned here by parsing HexaColor with BrushConverter.
                realDisplay.Fill = new BrushConverter().ConvertFrom(Info.HexaColor) as SolidColorBrush;
            }
        }

        public void CreateBindingForObject()
        {
            MultiBinding binding = null;
            Binding objBinding = null;

            // Bindings without an explicit Source resolve against the DataContext that the Info
            // setter assigns.
            objBinding = new Binding("HexaColor");
            realDisplay.SetBinding(Rectangle.FillProperty, objBinding);

           
            // Left comes from the row's Width and the model's Start, so resizing the row moves the
            // block.
            binding = new MultiBinding();
            binding.Converter = new StartTimeToLeftConverter();

            objBinding = new Binding("Width");
            objBinding.Source = Parent;
            binding.Bindings.Add(objBinding);

            objBinding = new Binding("Start");
            binding.Bindings.Add(objBinding);
            WpfObject.SetBinding(Canvas.LeftProperty, binding);


            binding = new MultiBinding();
            binding.Converter = new WidthBlockConverter();

            objBinding = new Binding("Width");
            objBinding.Source = Parent;
            binding.Bindings.Add(objBinding);

            // An empty-path Binding passes the whole model, so WidthBlockConverter can read both
            // Start and End; this width is recomputed when Parent.Width or the DataContext
            // changes.
            objBinding = new Binding();
            binding.Bindings.Add(objBinding);
            WpfObject.SetBinding(Canvas.WidthProperty, binding);
            
            //Cursor bindings 
            DataTrigger cursorTrigger = new DataTrigger();
            // When the model's EqualLeft is true, the code-built style switches the rectangle's
            // cursor to Arrow.
            objBinding = new Binding("EqualLeft");
            cursorTrigger.Binding = objBinding;
            cursorTrigger.Value = true;
            Setter cursorSetter = new Setter();
            cursorSetter.Property = FrameworkElement.CursorProperty;
            cursorSetter.Value = Cursors.Arrow;
            cursorTrigger.Setters.Add(cursorSetter);

            Style rectangle = new Style();
            rectangle.TargetType = typeof(Rectangle);
            rectangle.Triggers.Add(cursorTrigger);
            realDisplay.SetValue(Rectangle.StyleProperty, rectangle);
        }

        public void ParentSizeChanged()
        {
            // Left and Width follow Parent.Width through the bindings; this path only resets Top
            // through UpdateLocation.
            UpdateBlockLocation();
        }

        public void UpdateBlockLocation()
        {
            UpdateLocation();
        }

        private void BindingTooltip()
        {
            // An empty ToolTip object is set because WPF raises ToolTipOpening only when ToolTip
            // is non-null; the handler then swaps in the built text.
            realDisplay.ToolTip = new ToolTip();
            realDisplay.ToolTipOpening += realDisplay_ToolTipOpening;
        }

        public string ToolTip
        {
            set
            {
                SetProperty(ref toolTip, value);
            }
            get
            {
                // Every read rebuilds the text from the current model, so a value assigned through
                // the setter is replaced on the next get.
                toolTip = null;
                toolTip = BuilToolTip();                
                return toolTip;
            }

        }

        void realDisplay_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            string tooltip = ToolTip;
            // An empty result, as when Info is null, leaves the previous tooltip in place; once a
            // string is set, ToolTip stays non-null, so later openings refresh it.
            if(!string.IsNullOrEmpty(tooltip))
            {
                realDisplay.ToolTip = tooltip;
            }
        }

        private string BuilToolTip()
        {
            // Lines are appended in a fixed order: start, then end (or " -- " for an open block),
            // then volume and audio source when the model's runtime type carries them. Each line
            // ends with Environment.NewLine.
            string tooltip = string.Empty;
            
            if(Info!=null)
            {
                tooltip += Resources.StartTime + " : " + Info.Start.ToString();
                tooltip += Environment.NewLine;

                if(Info.End!=null)
                {
                    tooltip += Resources.EndTime+ " : "+Info.End.ToString();
                }
                else
                {
                    tooltip += Resources.EndTime+ " : -- ";
                }
                tooltip += Environment.NewLine;

                // Volume property of schedule
                if (Info is TimelineBlockModelVolumeControl)
                {
                    // Volume is used as a key into Volumes, so only values 0 to 4 are found; any
                    // other value throws KeyNotFoundException.
                    tooltip += Resources.LabelVolume + " : " + Volumes[((TimelineBlockModelVolumeControl) Info).Volume];
                    tooltip += Environment.NewLine;
                }

                // Audio source property of schedule
                if(Info is TimeBlockModelWithAudioSource)
                {
                    var audioSource = ((TimeBlockModelWithAudioSource)Info).AudioSource;
                    // With no AudioSource, both audio lines are left out.
                    if(audioSource!=null)
                    {
                        tooltip += Resources.LabelAudioSrc+" : "+ audioSource.IDStr;
                        tooltip += Environment.NewLine;

                        // The source's Name is added only for TimeBlockModelPlayAudioSource
                        // blocks, while the ID line appears for every model with an audio source.
                        if (info is TimeBlockModelPlayAudioSource)
                        {
                            tooltip += Resources.AudioSourceColumnName + " : " + audioSource.Name;
                            tooltip += Environment.NewLine;
                        }                        
                    }                    
                }
            }            
            return tooltip;
        }

        public Dictionary<int, string> Volumes
        {
            get
            {
                // A new dictionary is built on each read; key 0 maps to an empty label, so the
                // volume line then shows nothing after the colon.
                Dictionary<int, string> volumes = new Dictionary<int, string>();
                volumes.Add(0, "");
                volumes.Add(1, "-5dB");
                volumes.Add(2, "-10dB");
                volumes.Add(3, "-20dB");
                volumes.Add(4, "-30dB");
                return volumes;
            }
        }


        private void BindingCommand()
        {
            MouseGesture gestureDoubleClick = new MouseGesture();            
            gestureDoubleClick.MouseAction = MouseAction.LeftDoubleClick;

            MouseBinding binding = new MouseBinding();

            // The parameter is created once, in the constructor, with the Schedules value current
            // at that time and this block as the target.
            TimelineBlockClickedParameter param = new TimelineBlockClickedParameter(Operator.RightClick,
            Parent.Schedules, this);
            binding.CommandParameter = param;
            binding.Gesture = gestureDoubleClick;
            binding.Command = parent.ClickedBlockCommand;
            realDisplay.InputBindings.Add(binding);
        }


        private void UpdateLocation()
        {
            HourInDay start = info != null ? info.Start : null;
            HourInDay end = info != null ? info.End : null;

            // Only a block with both times and an End later than its Start in seconds gets Top
            // reset to 0; the Top of open or reversed blocks is left unchanged.
            if (start != null && end != null && end.ToSeconds() > start.ToSeconds())
            {
                Canvas.SetTop(realDisplay, 0);
            }
        }

        private int GetParentWidth()
        {
            // Multiplies before dividing, so integer division truncates once: with a slot width of
            // 40 and Duration 60, 1440 * 40 / 60 gives 960. A Duration of 0 throws
            // DivideByZeroException.
            return 24 * 60 * Utilities.SlotWidth / Parent.Duration;
        }

        /// <summary>
        /// Calcluate Time Block info
        /// </summary>
        private void CalculateBlockInfo()
        {
            int widthParent = GetParentWidth();
            double canvasLeft = Canvas.GetLeft(realDisplay);

            // Converts pixels back to minutes after HourInDay.Min. With a parent width of 960, a
            // left of 480 gives 480 * 1440 / 960 = 720 and a width of 40 gives 60, so the block
            // spans Min+720 to Min+780. Both values are truncated to whole minutes, and End is
            // computed from the new Start.
            int startMinute = (int)(canvasLeft * 24 *60) / widthParent;
            int duration = (int)(WpfObject.Width * 24*60) / widthParent;

            Info.Start = HourInDay.Min.AddMinutes(startMinute);
            Info.End = Info.Start.AddMinutes(duration); 
        }
    }
}
