/*
 * Code-behind for the edit-program popup window; when the window unloads, it calls Validate on its
 * data context if that context is a step popup view model.
 */
using WELVINIA.App.ViewModel.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using System.Windows;
using System.Windows.Controls;

namespace WELVINIA.App.View.ProgramSetting.Program
{
    /// <summary>
    /// Interaction logic for EditProgramPopup.xaml
    /// </summary>
    public partial class EditProgramPopup : Window
    {
        public EditProgramPopup()
        {
            InitializeComponent();            
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only an EditProgramStepPopupViewModel data context is validated; any other or a null
            // data context is ignored.
            if (this.DataContext is EditProgramStepPopupViewModel)
            {
                (this.DataContext as EditProgramStepPopupViewModel).Validate();
            }
        }
    }
}
