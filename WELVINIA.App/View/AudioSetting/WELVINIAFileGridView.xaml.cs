/*
 * Code-behind of a reusable data grid shared by the audio setting workspaces and dialogs. It
 * builds text columns from the ColumnConfig dependency property, feeds the context menu from
 * ContextCommands, and pushes the grid's selection into whichever grid view model is its
 * DataContext. Grids coordinate through the static Messenger. Each instance registers in its
 * constructor for select-all, focus, row-focus, other-grid-selected and unselect messages, and
 * checks FocusKey, FocusToken or its shared owner to see whether a message is meant for it. When a
 * row is picked while the grid has keyboard focus, the grid broadcasts itself, and sibling grids
 * under the same parent DataContext clear their selection.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WELVINIA.App.ViewModel.AudioSetting;
using WELVINIA.Infrastructure.Behavior.BehaviorWol;
using WELVINIA.Infrastructure.MVVM.Messaging;

namespace WELVINIA.App.View.AudioSetting
{
    /// <summary>
    /// The grid of the audio files, SD messages and playlists. Its DataContext is the grid's view model
    /// (a WELVINIAFileGridViewModel, or the SelectedPlayListGridViewViewModel of a playlist).
    /// Builds the columns of ColumnConfig (columns can also be written in XAML through Columns),
    /// gives the selected rows to the view model's TestSelected, runs its SelectionChangedCommand,
    /// and follows the select-all and focus messages of the workspaces.
    /// </summary>
    public partial class WELVINIAFileGridView : UserControl
    {
        /// <summary>
        /// Changing the value rebuilds only the generated columns; columns declared in XAML through
        /// Columns stay where they are.
        /// </summary>
        public static readonly DependencyProperty ColumnConfigProperty =
            DependencyProperty.Register("ColumnConfig", typeof(ColumnConfig), typeof(WELVINIAFileGridView), new PropertyMetadata(null, OnColumnConfigChanged));

        /// <summary>
        /// On each change the new collection is assigned straight to the context menu's
        /// ItemsSource.
        /// </summary>
        public static readonly DependencyProperty ContextCommandsProperty =
            DependencyProperty.Register("ContextCommands", typeof(IEnumerable), typeof(WELVINIAFileGridView), new PropertyMetadata(null, OnContextCommandsChanged));

        public static readonly DependencyProperty IsDragSourceProperty =
            DependencyProperty.Register("IsDragSource", typeof(bool), typeof(WELVINIAFileGridView), new PropertyMetadata(false));

        public static readonly DependencyProperty IsDropTargetProperty =
            DependencyProperty.Register("IsDropTarget", typeof(bool), typeof(WELVINIAFileGridView), new PropertyMetadata(false));

        /// <summary>
        /// Records which columns BuildColumns added, so the next config removes exactly those and
        /// leaves XAML columns alone.
        /// </summary>
        private readonly List<DataGridColumn> generatedColumns = new List<DataGridColumn>();

        public WELVINIAFileGridView()
        {
            InitializeComponent();

            // Each grid on screen receives every one of these messages and filters them by its own
            // FocusKey, FocusToken or owner.
            Messenger.Default.Register<string>(this, "DoSelectAll", OnSelectAllMessage);
            Messenger.Default.Register<string>(this, "DoFocus", OnFocusMessage);
            // Row-focus messages carry only an index, so each lambda captures its token for
            // comparison with FocusToken.
            Messenger.Default.Register<int>(this, "GridLibraryFocus", index => OnFocusRowMessage("GridLibraryFocus", index));
            Messenger.Default.Register<int>(this, "GridFolderFocus", index => OnFocusRowMessage("GridFolderFocus", index));
            Messenger.Default.Register<int>(this, "GridSdMessageFocus", index => OnFocusRowMessage("GridSdMessageFocus", index));
            Messenger.Default.Register<int>(this, "GridPlaylistFocus", index => OnFocusRowMessage("GridPlaylistFocus", index));
            Messenger.Default.Register<WELVINIAFileGridView>(this, "FileGridSelected", OnOtherGridSelected);
            Messenger.Default.Register<string>(this, "UnselectAllCells", OnUnselectAllCellsMessage);
        }

        /// <summary>
        /// The view model of the screen part holding this grid (the workspace or the dialog).
        /// </summary>
        private object Owner
        {
            get
            {
                // Null when the logical parent is not a FrameworkElement; then this grid never
                // clears its selection for other grids.
                FrameworkElement parent = Parent as FrameworkElement;
                return parent != null ? parent.DataContext : null;
            }
        }

        /// <summary>
        /// The columns of the grid (for columns written in XAML).
        /// </summary>
        public ObservableCollection<DataGridColumn> Columns
        {
            // Returns the inner grid's own collection, so XAML columns and generated columns live
            // in the same list.
            get { return grid.Columns; }
        }

        public ColumnConfig ColumnConfig
        {
            get { return (ColumnConfig)GetValue(ColumnConfigProperty); }
            set { SetValue(ColumnConfigProperty, value); }
        }

        /// <summary>
        /// The commands (CommandViewModel) of the context menu.
        /// </summary>
        public IEnumerable ContextCommands
        {
            get { return (IEnumerable)GetValue(ContextCommandsProperty); }
            set { SetValue(ContextCommandsProperty, value); }
        }

        public bool IsDragSource
        {
            get { return (bool)GetValue(IsDragSourceProperty); }
            set { SetValue(IsDragSourceProperty, value); }
        }

        public bool IsDropTarget
        {
            get { return (bool)GetValue(IsDropTargetProperty); }
            set { SetValue(IsDropTargetProperty, value); }
        }

        /// <summary>
        /// Prefix of the "DoSelectAll"/"DoFocus" messages meant for this grid ("focus", "focus_folder", "focus_sdmessage").
        /// </summary>
        public string FocusKey { get; set; }

        /// <summary>
        /// Token of the row focus message meant for this grid ("GridLibraryFocus", "GridFolderFocus", ...).
        /// </summary>
        public string FocusToken { get; set; }

        private static void OnColumnConfigChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WELVINIAFileGridView)d).BuildColumns((ColumnConfig)e.NewValue);
        }

        private static void OnContextCommandsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((WELVINIAFileGridView)d).menu.ItemsSource = (IEnumerable)e.NewValue;
        }

        private void BuildColumns(ColumnConfig config)
        {
            // Removes the previously generated columns first; a null config then leaves only the
            // XAML columns.
            foreach (DataGridColumn column in generatedColumns)
            {
                grid.Columns.Remove(column);
            }
            generatedColumns.Clear();

            if (config == null)
            {
                return;
            }

            if (config.ShowIndex)
            {
                // With an IndexConverter the binding has no path, so the converter gets the whole
                // row item (DMRSDMessageIndexConverter turns a DMRSDMessage into its ID). Without
                // one, the row's IDInNo property is shown.
                Binding indexBinding = config.IndexConverter != null ? new Binding() { Converter = config.IndexConverter } : new Binding("IDInNo");
                generatedColumns.Add(new DataGridTextColumn() { Header = "No.", Binding = indexBinding });
            }

            foreach (Column column in config.Columns)
            {
                DataGridTextColumn textColumn = new DataGridTextColumn()
                {
                    Header = column.Header,
                    Binding = new Binding(column.BindingPath) { Converter = column.Converter },
                    IsReadOnly = config.IsReadOnly
                };
                // A width of zero or less keeps the DataGrid's default column width.
                if (column.Width > 0)
                {
                    textColumn.Width = column.Width;
                }
                generatedColumns.Add(textColumn);
            }

            // Added after the list is complete, so the order is: XAML columns, then the index
            // column if any, then the config columns in order.
            foreach (DataGridColumn column in generatedColumns)
            {
                grid.Columns.Add(column);
            }
        }

        private void grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so events from selectors nested in cells, such as combo
            // boxes, are ignored here.
            if (e.OriginalSource != grid)
            {
                return;
            }

            // the workspaces act on the one grid that has a selection: a row chosen here unselects the other grids
            if (e.AddedItems.Count > 0 && grid.IsKeyboardFocusWithin)
            {
                // Because keyboard focus inside the grid is required, a selection made from code
                // while focus is elsewhere does not clear the other grids.
                Messenger.Default.Send<WELVINIAFileGridView>(this, "FileGridSelected");
            }

            // Copied into a new ArrayList, so the view model keeps a snapshot that later selection
            // changes do not alter; an empty selection gives an empty list.
            IList selected = new ArrayList(grid.SelectedItems);

            WELVINIAFileGridViewModel fileGrid = DataContext as WELVINIAFileGridViewModel;
            if (fileGrid != null)
            {
                fileGrid.TestSelected = selected;
                // SelectedIndex is -1 when no row is selected.
                fileGrid.SelectedIndexItem = grid.SelectedIndex;
            }

            SelectedPlayListGridViewViewModel playlistGrid = DataContext as SelectedPlayListGridViewViewModel;
            if (playlistGrid != null)
            {
                playlistGrid.TestSelected = selected;
            }

            ICommand selectionChanged = null;
            // The SDMessageGridViewModel check comes first. The command then runs only for a
            // non-null SelectedItem it accepts, which is the first selected row when several are
            // selected.
            if (DataContext is SDMessageGridViewModel)
            {
                selectionChanged = ((SDMessageGridViewModel)DataContext).SelectionChangedCommand;
            }
            else if (playlistGrid != null)
            {
                selectionChanged = playlistGrid.SelectionChangedCommand;
            }

            if (selectionChanged != null && grid.SelectedItem != null && selectionChanged.CanExecute(grid.SelectedItem))
            {
                selectionChanged.Execute(grid.SelectedItem);
            }

            // Makes WPF re-query CanExecute on all commands, since their state can depend on the
            // selection just stored.
            CommandManager.InvalidateRequerySuggested();
        }

        private void OnOtherGridSelected(WELVINIAFileGridView other)
        {
            // Skips its own broadcast and grids whose parent has a different DataContext, so grids
            // in other workspaces or dialogs keep their selection.
            if (other != this && Owner != null && object.ReferenceEquals(other.Owner, Owner))
            {
                grid.UnselectAll();
            }
        }

        private void OnUnselectAllCellsMessage(string count)
        {
            // sent when a click on a row has placed the staged files (count) there: the row is left unselected for the next click
            if (count != "0" && (DataContext is SDMessageGridViewModel || DataContext is SelectedPlayListGridViewViewModel))
            {
                // Queued on the dispatcher, so the unselect runs after the current input handling
                // has finished rather than inside it.
                Dispatcher.BeginInvoke(new System.Action(() => grid.UnselectAll()));
            }
        }

        private void OnSelectAllMessage(string message)
        {
            // Messages look like "<FocusKey>/...". With FocusKey "focus_folder", "focus_folder/x"
            // selects all here, but it does not match a grid keyed "focus", because the slash must
            // follow the key directly.
            if (FocusKey != null && message.StartsWith(FocusKey + "/"))
            {
                grid.SelectAll();
            }
        }

        private void OnFocusMessage(string message)
        {
            int index;
            // The text after the slash must parse as an int: "focus_sdmessage/3" focuses row 3,
            // and a non-numeric tail is ignored.
            if (FocusKey != null && message.StartsWith(FocusKey + "/") && int.TryParse(message.Substring(FocusKey.Length + 1), out index))
            {
                FocusRow(index);
            }
        }

        private void OnFocusRowMessage(string token, int index)
        {
            // A grid whose FocusToken is null never matches, because every registered token is a
            // non-null literal.
            if (token == FocusToken)
            {
                FocusRow(index);
            }
        }

        private void FocusRow(int index)
        {
            // An index out of range, such as -1 or Items.Count, clears the selection instead of
            // focusing a row.
            if (index >= 0 && index < grid.Items.Count)
            {
                grid.SelectedIndex = index;
                // Scrolls to the row before focusing, so the selected row is visible even when it
                // was off screen.
                grid.ScrollIntoView(grid.Items[index]);
                grid.Focus();
            }
            else
            {
                grid.UnselectAll();
            }
        }
    }
}
