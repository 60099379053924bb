/*
 * Code-behind for a popup window that holds the step data grid. It selects grid rows on request
 * through the messenger. Once the window is loaded, it shows or hides columns 3 to 6 from flags on
 * its EditProgramStepPopupViewModel data context. Column visibility is set only on Loaded, so flag
 * changes after that are not reflected.
 */
using System.Windows;
using System.Windows.Controls;
using WELVINIA.App.ViewModel.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.MVVM.Messaging;

namespace WELVINIA.App.View.ProgramSetting.Program
{
    /// <summary>
    /// Interaction logic for EditProgramStepPopupView.xaml
    /// </summary>
    public partial class EditProgramStepPopupView
    {
        #region Constructor

        public EditProgramStepPopupView()
        {
            InitializeComponent();
            // Any int sent through Messenger.Default with the token "FocusIndex" becomes the
            // grid's selected row index, whichever sender posts it.
            Messenger.Default.Register<int>(this, "FocusIndex", FocusIndex);
            Loaded += EditProgramStepPopupView_Loaded;
        }

        #endregion

        #region Event handler

        private void FocusIndex(int index)
        {
            // In a WPF selector an index of -1 clears the selection.
            datagridSource.SelectedIndex = index;
        }

        private void EditProgramStepPopupView_Loaded(object sender, RoutedEventArgs e)
        {
            // The direct cast throws if DataContext holds some other type.
            var editProgramStepViewModel = (EditProgramStepPopupViewModel)DataContext;

            if (editProgramStepViewModel.IsShowName)
            {
                datagridSource.Columns[5].Visibility = Visibility.Visible;
                datagridSource.Columns[6].Visibility = Visibility.Visible;
            }
            else
            {
                datagridSource.Columns[5].Visibility = Visibility.Collapsed;
                datagridSource.Columns[6].Visibility = Visibility.Collapsed;
            }

            if (editProgramStepViewModel != null && editProgramStepViewModel.VisibleAudioSetting)
            {
                datagridSource.Columns[3].Visibility = Visibility.Collapsed;
                datagridSource.Columns[4].Visibility = Visibility.Visible;
            }
            else if (editProgramStepViewModel != null && !editProgramStepViewModel.VisibleAudioSetting)
            {
                datagridSource.Columns[4].Visibility = Visibility.Collapsed;
            }

            // This check runs after the audio one, so it takes precedence. When both flags are
            // true, column 3 ends visible and column 4 collapsed. When both are false, both
            // columns end collapsed.
            if (editProgramStepViewModel != null && editProgramStepViewModel.VisibleVolumeSetting)
            {
                datagridSource.Columns[3].Visibility = Visibility.Visible;
                datagridSource.Columns[4].Visibility = Visibility.Collapsed;
            }
            else if (editProgramStepViewModel != null && !editProgramStepViewModel.VisibleVolumeSetting)
            {
                datagridSource.Columns[3].Visibility = Visibility.Collapsed;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
