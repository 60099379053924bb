/*
 * Code-behind of the holiday schedule add dialog; its Cancel button closes the window directly,
 * without going through the view model.
 */
using System.Windows;

namespace WELVINIA.App.View.ProgramSetting.Schedule
{
    /// <summary>
    /// Interaction logic for HolidayScheduleAddView.xaml
    /// </summary>
    public partial class HolidayScheduleAddView : Window
    {
        public HolidayScheduleAddView()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
