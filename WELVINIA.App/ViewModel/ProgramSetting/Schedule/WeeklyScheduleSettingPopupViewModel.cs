/*
 * Gives the weekly tab of the schedule popup its list of weekday setting items. The constructor
 * hands the schedule view model's own collection to the property, so the tab and the schedule work
 * on the same items.
 */
using System.Collections.ObjectModel;

namespace WELVINIA.App.ViewModel.ProgramSetting.Schedule
{
    /// <summary>
    /// Weekly schedule tab: one program per weekday
    /// </summary>
    public class WeeklyScheduleSettingPopupViewModel : WorkspaceViewModel
    {
        private ObservableCollection<WeeklyScheduleSettingItemViewModel> weeklySettingItems;

        public WeeklyScheduleSettingPopupViewModel(ScheduleViewModel schedulevm)
        {
            // The collection is not rebuilt here; a null schedulevm throws on this member access.
            WeeklySettingItems = schedulevm.WeeklySettingItemVMs;
        }

        /// <summary>
        /// The seven weekdays
        /// </summary>
        public ObservableCollection<WeeklyScheduleSettingItemViewModel> WeeklySettingItems
        {
            get { return weeklySettingItems; }
            set { SetProperty(ref weeklySettingItems, value, "WeeklySettingItems"); }
        }
    }
}
