/*
 * Opens a dialog for choosing a setting file of the given mode. It creates the dialog's view
 * model, lets the view model close the window through CloseForm, and hands it the tree view
 * selection.
 */
using System.Windows;
using WELVINIA.App.Utilities;
using WELVINIA.App.ViewModel;

namespace WELVINIA.App.View
{
    /// <summary>
    /// Dialog choosing a setting file to load.
    /// </summary>
    public partial class LoadDialogView : Window
    {
        public LoadDialogView(OperationMode mode)
        {
            InitializeComponent();
            LoadDialogViewModel vm = new LoadDialogViewModel(mode);
            vm.CloseForm = Close;
            DataContext = vm;
        }

        /// <summary>
        /// TreeView.SelectedItem is read-only and cannot be bound two-way, so this handler copies
        /// each new selection to the view model.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ((LoadDialogViewModel)DataContext).SelectedTreeView = e.NewValue;
        }
    }
}
