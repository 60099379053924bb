/*
 * Code-behind for the program editor that keeps every timeline grid in gridContainer scrolled in
 * step with the shared McScroller bar. Scroll handlers collect the ScrollViewers of each
 * TimelineGrid under the item containers. They map the bar value to a horizontal offset per viewer
 * through GetViewerOffset and its step helpers. The time-scale radio buttons change the shared
 * StartTimeTimelineRow.Duration and each row view model's Duration, then re-scroll all viewers
 * using an extent computed from the new duration. Mouse moves report to the EditProgramViewModel
 * data context whether the left button is held.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WELVINIA.App.ViewModel.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.App.View.ProgramSetting.Program
{
    /// <summary>
    /// Interaction logic for EditProgramView.xaml
    /// </summary>
    public partial class EditProgramView
    {
        public EditProgramView()
        {
            InitializeComponent();
            Loaded += EditProgramView_Loaded;
        }

        private void EditProgramView_Loaded(object sender, RoutedEventArgs e)
        {
            // A bar value above 1 is pulled back to 1 on load, and the scroll handlers treat 1 as
            // the start position, scrolling every viewer to offset 0.
            if (McScroller != null)
            {
                if (McScroller.Value > 1)
                    McScroller.Value = 1;
            }
        }

        private void ScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            List<ScrollViewer> scrollViewers = new List<ScrollViewer>();

            // Each item container is taken as a ContentPresenter and the Border found below it
            // holds the row's control. Only TimelineGrid children add their Viewers to the list.
            foreach (var item in gridContainer.ItemContainerGenerator.Items)
            {
                var contentPresenter = gridContainer.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                var border = contentPresenter.FindVisualChild<Border>();
                if (border.Child is TimelineGrid)
                {
                    TimelineGrid control = (TimelineGrid)border.Child;
                    scrollViewers.AddRange(control.Viewers);
                }
            }

            var scrollbar = (ScrollBar)sender;

            if (scrollbar != null)
            {
                foreach (var viewer in scrollViewers)
                {
                    // A value of exactly 1 maps to offset 0 instead of going through the step
                    // calculation.
                    if (e.NewValue == 1)
                    {
                        viewer.ScrollToHorizontalOffset(0);
                    }
                    else
                    {
                        viewer.ScrollToHorizontalOffset(GetViewerOffset(scrollbar, viewer, e.NewValue));
                    }
                }
            }
        }

        private void ScrollBar(object sender, double value)
        {
            // Does the same synchronization as ScrollBar_Scroll, but driven by the ValueChanged
            // value. Any exception raised while collecting or scrolling viewers is discarded.
            try
            {
                List<ScrollViewer> scrollViewers = new List<ScrollViewer>();

                foreach (var item in gridContainer.ItemContainerGenerator.Items)
                {
                    var contentPresenter = gridContainer.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                    var border = contentPresenter.FindVisualChild<Border>();
                    if (border.Child is TimelineGrid)
                    {
                        TimelineGrid control = (TimelineGrid)border.Child;
                        scrollViewers.AddRange(control.Viewers);
                    }
                }

                var scrollbar = (ScrollBar)sender;

                if (scrollbar != null)
                {
                    foreach (var viewer in scrollViewers)
                    {
                        if (value == 1)
                        {
                            viewer.ScrollToHorizontalOffset(0);
                        }
                        else
                        {
                            viewer.ScrollToHorizontalOffset(GetViewerOffset(scrollbar, viewer, value));
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Maps the bar value proportionally onto the viewer's scrollable width: offset = value /
        /// (Maximum / steps) * ViewportWidth, with steps = ExtentWidth / ViewportWidth - 1.
        /// Example: extent 4000 and viewport 1000 give 3 steps, and with Maximum 100 and value 50
        /// the step is 1.5 and the offset 1500. At a value equal to Maximum the offset equals
        /// ExtentWidth minus ViewportWidth, the far end.
        /// </summary>
        private double GetViewerOffset(ScrollBar scrollbar, ScrollViewer viewer, double scrollbarValue)
        {
            var viewerSteps = GetViewerSteps(viewer);
            var scrollStepOffset = GetScrollStepOffset(scrollbar, viewerSteps);
            var currentScrollbarStep = GetCurrentScrollbarStep(scrollbarValue, scrollStepOffset);

            // handle some rounding errors
            currentScrollbarStep = viewerSteps - currentScrollbarStep <= 0.001 ? viewerSteps : currentScrollbarStep;

            return currentScrollbarStep * viewer.ViewportWidth;
        }

        private double GetCurrentScrollbarStep(double currentValue, double stepWidth)
        {
            return currentValue / stepWidth;
        }

        private double GetScrollStepOffset(ScrollBar scrollbar, double steps)
        {
            return 1 * scrollbar.Maximum / steps;
        }

        private double GetViewerSteps(ScrollViewer scrollViewer)
        {
            // Counts viewport widths beyond the first page. A viewer whose content fits exactly
            // gives 0 steps; the double divisions then yield an infinite step width and an offset
            // of 0.
            return (1 * scrollViewer.ExtentWidth / scrollViewer.ViewportWidth) - 1;
        }

        #region event time
        private void RadioButton60_Checked(object sender, RoutedEventArgs e)
        {
            ScrollView(60);
        }

        private void RadioButton30_Checked(object sender, RoutedEventArgs e)
        {
            ScrollView(30);
        }

        private void RadioButton15_Checked(object sender, RoutedEventArgs e)
        {
            ScrollView(15);
        }

        private void RadioButton5_Checked(object sender, RoutedEventArgs e)
        {
            ScrollView(5);
        }

        private void ScrollView(int duration)
        {
            // StartTimeTimelineRow.Duration is static, so this one assignment applies to every
            // row.
            WELVINIA.Framework.Domain.ProgramSetting.Program.StartTimeTimelineRow.Duration = duration;
            foreach (var item in gridContainer.ItemContainerGenerator.Items)
            {
                var contentPresenter = gridContainer.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                // Only these four row view model types receive the new Duration; other content is
                // left as it is.
                if (contentPresenter.Content is TimelineGridPlayAudioSourceViewModel)
                {
                    ((TimelineGridPlayAudioSourceViewModel)contentPresenter.Content).Duration = duration;
                }
                else if (contentPresenter.Content is TimelineGridControlExternalOutputViewModel)
                {
                    ((TimelineGridControlExternalOutputViewModel)contentPresenter.Content).Duration = duration;
                }
                else if (contentPresenter.Content is TimelineGridControlOtherWELVINIAViewModel)
                {
                    ((TimelineGridControlOtherWELVINIAViewModel)contentPresenter.Content).Duration = duration;
                }
                else if (contentPresenter.Content is TimelineGridVolumeControlViewModel)
                {
                    ((TimelineGridVolumeControlViewModel)contentPresenter.Content).Duration = duration;
                }
            }

            List<ScrollViewer> scrollViewers = new List<ScrollViewer>();

            foreach (var item in gridContainer.ItemContainerGenerator.Items)
            {
                var contentPresenter = gridContainer.ItemContainerGenerator.ContainerFromItem(item) as ContentPresenter;
                var border = contentPresenter.FindVisualChild<Border>();
                if (border.Child is TimelineGrid)
                {
                    TimelineGrid control = (TimelineGrid)border.Child;
                    scrollViewers.AddRange(control.Viewers);
                }
            }

            var scrollbar = McScroller;

            if (scrollbar != null)
            {
                foreach (var viewer in scrollViewers)
                {
                    // The extent is computed from the duration rather than read from the viewer.
                    // With integer division, 60 / duration is 1, 2, 4 or 12 for 60, 30, 15 or 5,
                    // giving extents of 1920, 3840, 7680 or 23040. The viewer's current
                    // ViewportWidth and McScroller.Value are kept.
                    viewer.ScrollToHorizontalOffset(GetViewerOffset(scrollbar, 60 / duration * 24 * 80, viewer.ViewportWidth, McScroller.Value));
                }
            }
        }

        /// <summary>
        /// Offset mapping with snapping: a step below 0.2 scrolls to the start, and one within 0.1
        /// of the last step scrolls to the end. Example: extent 7680 and viewport 1000 give 6.68
        /// steps, and with Maximum 100 and value 2 the step is about 0.13, which snaps to 0.
        /// </summary>
        private double GetViewerOffset(ScrollBar scrollbar, double extentWidth, double viewportWidth, double scrollbarValue)
        {
            var viewerSteps = 1 * extentWidth / viewportWidth - 1;
            var scrollStepOffset = GetScrollStepOffset(scrollbar, viewerSteps);
            var currentScrollbarStep = GetCurrentScrollbarStep(scrollbarValue, scrollStepOffset);

            currentScrollbarStep = currentScrollbarStep < 0.2 ? 0 : currentScrollbarStep;
            // handle some rounding errors
            currentScrollbarStep = viewerSteps - currentScrollbarStep <= 0.1 ? viewerSteps : currentScrollbarStep;

            return currentScrollbarStep * viewportWidth;
        }
        #endregion

        private void programName_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void McScroller_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollBar(sender, e.NewValue);
        }

        /// <summary>
        /// Runs on every mouse move and writes IsMouseLeftPress on the EditProgramViewModel data
        /// context each time, true while the left button is held. With no data context nothing is
        /// written.
        /// </summary>
        private void editProgramView_MouseMove(object sender, MouseEventArgs e)
        {
            if(e.LeftButton == MouseButtonState.Pressed)
            {
                if (this.DataContext != null)
                    ((EditProgramViewModel)this.DataContext).IsMouseLeftPress = true;
            }
            else
            {
                if (this.DataContext != null)
                    ((EditProgramViewModel)this.DataContext).IsMouseLeftPress = false;
            }
            
        }
    }
}
