/*
 * Turns any items control into a drag source, a drop target or both through attached bool
 * properties that hook preview mouse and drag events. Mouse down records the pressed control and
 * the press point in static fields shared by every source. Mouse move, once the pointer passes the
 * system drag distance, copies the current selection into a list and starts a drag carrying it
 * under a private format. On the target, drag over and drop find an IDropTarget (the attached
 * DropHandler, else the DataContext) and hand it a DropInfo holding the dragged list and an insert
 * index. Because the state is static, only one pending press is tracked at a time across all
 * controls.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WELVINIA.Infrastructure.Behavior.BehaviorWol
{
    /// <summary>
    /// Attached drag and drop between items controls (DataGrid, ListBox, ...).
    /// IsDragSource: dragging the selected items starts a drag whose data is the list of those items.
    /// IsDropTarget: a drop calls IDropTarget.Drop of DropHandler (or of the DataContext when DropHandler is not set)
    /// with the dragged list and the index of the item under the mouse.
    /// </summary>
    public static class DragDropBehavior
    {
        /// <summary>
        /// Ties the dragged data to this behavior: data without this format gets the no-drop effect
        /// in drag over and is ignored on drop.
        /// </summary>
        private const string DataFormat = "WELVINIA.Infrastructure.Behavior.BehaviorWol.DragDropBehavior";

        /// <summary>
        /// Setting true subscribes the mouse handlers and setting false removes them; the callback
        /// runs only when the value changes, so handlers are not added twice.
        /// </summary>
        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDropBehavior), new UIPropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.RegisterAttached("IsDropTarget", typeof(bool), typeof(DragDropBehavior), new UIPropertyMetadata(false, OnIsDropTargetChanged));

        /// <summary>
        /// Optional; when null, GetHandler falls back to the element's DataContext.
        /// </summary>
        public static readonly DependencyProperty DropHandlerProperty =
            DependencyProperty.RegisterAttached("DropHandler", typeof(IDropTarget), typeof(DragDropBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Position of the press relative to dragSource, compared against in mouse move.
        /// </summary>
        private static Point dragStartPosition;
        /// <summary>
        /// The control the left button went down on, or null when no press that could start a drag
        /// is pending.
        /// </summary>
        private static ItemsControl dragSource;
        /// <summary>
        /// Set only when a plain click lands on one item of a selection of several; mouse up then
        /// selects it if no drag started.
        /// </summary>
        private static object clickedItem;

        public static bool GetIsDragSource(UIElement target)
        {
            return (bool)target.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement target, bool value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        public static bool GetIsDropTarget(UIElement target)
        {
            return (bool)target.GetValue(IsDropTargetProperty);
        }

        public static void SetIsDropTarget(UIElement target, bool value)
        {
            target.SetValue(IsDropTargetProperty, value);
        }

        public static IDropTarget GetDropHandler(UIElement target)
        {
            return (IDropTarget)target.GetValue(DropHandlerProperty);
        }

        public static void SetDropHandler(UIElement target, IDropTarget value)
        {
            target.SetValue(DropHandlerProperty, value);
        }

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The target must be a UIElement; the cast throws otherwise.
            UIElement element = (UIElement)d;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseLeftButtonUp += DragSource_PreviewMouseLeftButtonUp;
                element.PreviewMouseMove += DragSource_PreviewMouseMove;
            }
            else
            {
                element.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
                element.PreviewMouseLeftButtonUp -= DragSource_PreviewMouseLeftButtonUp;
                element.PreviewMouseMove -= DragSource_PreviewMouseMove;
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = (UIElement)d;
            if ((bool)e.NewValue)
            {
                // Without AllowDrop the element receives no drag events at all.
                element.AllowDrop = true;
                element.PreviewDragOver += DropTarget_PreviewDragOver;
                element.PreviewDrop += DropTarget_PreviewDrop;
            }
            else
            {
                element.AllowDrop = false;
                element.PreviewDragOver -= DropTarget_PreviewDragOver;
                element.PreviewDrop -= DropTarget_PreviewDrop;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reset first, so a press on a non-ItemsControl or outside any item leaves no drag
            // pending from an earlier press.
            dragSource = null;
            clickedItem = null;

            ItemsControl itemsControl = sender as ItemsControl;
            DependencyObject source = e.OriginalSource as DependencyObject;
            if (itemsControl == null || source == null)
            {
                return;
            }

            // Null when the pressed element is in no item container (for example empty space), so
            // such presses never start a drag.
            DependencyObject container = ItemsControl.ContainerFromElement(itemsControl, source);
            if (container == null)
            {
                return;
            }

            dragSource = itemsControl;
            dragStartPosition = e.GetPosition(itemsControl);

            // A click on one of several selected items would select that item only: keep the selection
            // for a drag and select the item on mouse up when no drag took place.
            object item = itemsControl.ItemContainerGenerator.ItemFromContainer(container);
            IList selectedItems = GetSelectedItems(itemsControl);
            // Example: three rows selected, a click on the second with no Ctrl or Shift; marking
            // the event handled stops the control from narrowing the selection, so a drag carries
            // all three rows, and a release without moving selects the second row on mouse up.
            if (selectedItems.Count > 1 && selectedItems.Contains(item) && Keyboard.Modifiers == ModifierKeys.None)
            {
                clickedItem = item;
                e.Handled = true;
            }
        }

        private static void DragSource_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Selector selector = sender as Selector;
            // Applies the click that mouse down held back, only on the same Selector that was
            // pressed.
            if (clickedItem != null && selector != null && object.ReferenceEquals(selector, dragSource))
            {
                selector.SelectedItem = clickedItem;
            }

            // Clearing here means a later move without a new press cannot start a drag.
            dragSource = null;
            clickedItem = null;
        }

        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ItemsControl itemsControl = sender as ItemsControl;
            // Ignores moves unless the press began on this same control and the left button is
            // still down.
            if (dragSource == null || !object.ReferenceEquals(itemsControl, dragSource) || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point position = e.GetPosition(itemsControl);
            // The drag waits until either axis reaches its threshold; e.g. with a horizontal
            // threshold of 4, moving 5 right and 0 down starts it.
            if (System.Math.Abs(position.X - dragStartPosition.X) < SystemParameters.MinimumHorizontalDragDistance &&
                System.Math.Abs(position.Y - dragStartPosition.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            // A snapshot: GetSelectedItems can return the control's live selection, which may
            // change while the drag runs.
            List<object> items = new List<object>();
            foreach (object item in GetSelectedItems(itemsControl))
            {
                items.Add(item);
            }

            // Cleared before DoDragDrop, which blocks until the drop ends, so the mouse up after
            // the drop finds no clickedItem to reapply.
            dragSource = null;
            clickedItem = null;
            // An empty selection starts no drag.
            if (items.Count > 0)
            {
                System.Windows.DragDrop.DoDragDrop(itemsControl, new DataObject(DataFormat, items), DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        private static void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            UIElement element = (UIElement)sender;
            IDropTarget handler = GetHandler(element);
            // None shows the no-drop cursor; otherwise the handler is told about the hover and the
            // effect offered is Copy.
            if (handler == null || !e.Data.GetDataPresent(DataFormat))
            {
                e.Effects = DragDropEffects.None;
            }
            else
            {
                handler.DragOver(CreateDropInfo(element, e));
                e.Effects = DragDropEffects.Copy;
            }

            // Marked handled in every case so the control's own drag handling does not override
            // the effect.
            e.Handled = true;
        }

        private static void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            UIElement element = (UIElement)sender;
            IDropTarget handler = GetHandler(element);
            // The drop reaches the handler only when one exists and the data has this behavior's
            // format; the event is handled either way.
            if (handler != null && e.Data.GetDataPresent(DataFormat))
            {
                handler.Drop(CreateDropInfo(element, e));
            }

            e.Handled = true;
        }

        private static IDropTarget GetHandler(UIElement element)
        {
            // The attached DropHandler takes precedence; the result is null when neither it nor
            // the DataContext is an IDropTarget.
            IDropTarget handler = GetDropHandler(element);
            if (handler == null)
            {
                FrameworkElement frameworkElement = element as FrameworkElement;
                if (frameworkElement != null)
                {
                    handler = frameworkElement.DataContext as IDropTarget;
                }
            }

            return handler;
        }

        private static DropInfo CreateDropInfo(UIElement element, DragEventArgs e)
        {
            object data = e.Data.GetData(DataFormat);
            // Stays 0 when the element is not an ItemsControl.
            int insertIndex = 0;

            ItemsControl itemsControl = element as ItemsControl;
            if (itemsControl != null)
            {
                // A drop outside any item appends: over empty space below five rows the index is
                // 5, while a drop on the third row gives 2.
                insertIndex = itemsControl.Items.Count;
                DependencyObject source = e.OriginalSource as DependencyObject;
                if (source != null)
                {
                    DependencyObject container = ItemsControl.ContainerFromElement(itemsControl, source);
                    if (container != null)
                    {
                        insertIndex = itemsControl.ItemContainerGenerator.IndexFromContainer(container);
                    }
                }
            }

            return new DropInfo(data, insertIndex);
        }

        /// <summary>
        /// DataGrid and other MultiSelectors, and ListBox, return their own selection collections;
        /// any other Selector gives a one-item or empty list, and a plain ItemsControl an empty
        /// one.
        /// </summary>
        private static IList GetSelectedItems(ItemsControl itemsControl)
        {
            MultiSelector multiSelector = itemsControl as MultiSelector;
            if (multiSelector != null)
            {
                return multiSelector.SelectedItems;
            }

            ListBox listBox = itemsControl as ListBox;
            if (listBox != null)
            {
                return listBox.SelectedItems;
            }

            List<object> items = new List<object>();
            Selector selector = itemsControl as Selector;
            if (selector != null && selector.SelectedItem != null)
            {
                items.Add(selector.SelectedItem);
            }

            return items;
        }
    }
}
