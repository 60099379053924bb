using System.Windows;
using WELVINIA.App.Utilities;
using WELVINIA.App.ViewModel;

namespace WELVINIA.App.View
{
    /// <summary>
    /// Dialog choosing where a setting file is saved.
    /// </summary>
    public partial class SaveFileDialogView : Window
    {
        public SaveFileDialogView(OperationMode mode)
        {
            InitializeComponent();
            SaveFileDialogViewModel vm = new SaveFileDialogViewModel(mode);
            // Lets the view model close this window without a reference to it.
            vm.CloseForm = Close;
            DataContext = vm;
        }
    }
}
