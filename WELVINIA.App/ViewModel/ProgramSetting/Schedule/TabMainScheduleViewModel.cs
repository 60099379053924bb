/*
 * Hosts the schedule tab and its three child views, and acts as the link between them and the
 * program settings. The constructor stores the ProgramSettingViewModel and builds one
 * ScheduleViewModel plus holiday and weekly popup view models that all receive that same schedule
 * instance. The weekly setting list is built lazily from Programs, so Programs must be set before
 * ListWeeklySetting is first read. Init rebinds to a new parent, while UpdateWeeklySetting and
 * UpdateHolidaySetting let other view models refresh the schedule after its data changes.
 */
using WELVINIA.App.Model.ProgramSetting;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using Constant = WELVINIA.Framework.Domain.ProgramSetting.Schedule.Constant;
using WELVINIA.Framework.Resources.Properties;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;

namespace WELVINIA.App.ViewModel.ProgramSetting.Schedule
{
    /// <summary>
    /// Schedule Manager ViewModel Class
    /// </summary>
    public class TabMainScheduleViewModel : WorkspaceViewModel
    {
        private ScheduleViewModel schedule;
        private WeeklyScheduleSettingPopupViewModel weekly;
        private HolidayScheduleSettingPopupViewModel holiday;

        /// <summary>
        /// Public field read by GenerateWeeklySettingItem and replaced by Init.
        /// </summary>
        public ProgramSettingViewModel Programs;

        public TabMainScheduleViewModel(ProgramSettingViewModel programSetting)
            : base()
        {
            // Assigned before GenerateTabchilds, since ScheduleViewModel receives this instance
            // while the tabs are built.
            Programs = programSetting;
            Tabchilds = GenerateTabchilds();
            IsShowChildForm = Visibility.Collapsed;
        }
        public override string DisplayName
        {
            get
            {
                return Resources.TitleSchedule;
            }
        }
        public override string Icon
        {
            get
            {                
                return "/WELVINIA.App;component/Images/TabControl/icon_schedule.png";
            }
        }

        private ObservableCollection<WorkspaceViewModel> tabchilds;
        public ObservableCollection<WorkspaceViewModel> Tabchilds
        {
            get
            {
                return tabchilds;
            }
            set
            {
                SetProperty(ref tabchilds, value, "Tabchilds");
            }
        }

        private Visibility isShowChildForm;
        public Visibility IsShowChildForm
        {
            set
            {
                SetProperty(ref isShowChildForm, value, "IsShowChildForm");
            }
            get
            {
                return isShowChildForm;
            }
        }
        private ObservableCollection<WorkspaceViewModel> GenerateTabchilds()
        {
            ObservableCollection<WorkspaceViewModel> tabs = new ObservableCollection<WorkspaceViewModel>();
            // Created first because the holiday and weekly view models take it as their
            // constructor argument; the resulting tab order is schedule, holiday, weekly.
            schedule = new ScheduleViewModel(this);
            holiday = new HolidayScheduleSettingPopupViewModel(schedule)
            {
                DisplayName = Resources.LabelHolidaySchedule
            };
            weekly = new WeeklyScheduleSettingPopupViewModel(schedule)
            {
                DisplayName = Resources.TitleWeeklyScheduleSetting
            };

            tabs.Add(schedule);
            tabs.Add(holiday);
            tabs.Add(weekly);
            return tabs;
        }

        public ObservableCollection<WeeklySettingItem> listWeeklySetting;

        public ObservableCollection<WeeklySettingItem> ListWeeklySetting
        {
            set
            {
                SetProperty(ref listWeeklySetting, value, "ListWeeklySetting");
            }
            get
            {
                // The list is built on first read, not in the constructor, and reads Programs at
                // that moment.
                if (listWeeklySetting == null)
                {
                    listWeeklySetting = GenerateWeeklySettingItem();
                }
                
                return listWeeklySetting;
            }
        }
        private ObservableCollection<WeeklySettingItem> GenerateWeeklySettingItem()
        {
            ObservableCollection<WeeklySettingItem> ret = new ObservableCollection<WeeklySettingItem>();
            // Produces seven items with indexes 0 to 6, each starting at Constant.NO_PRGRAM_JP and
            // given the current program list.
            for (int i = 0; i < 7; i++)
            {
                ret.Add(new WeeklySettingItem(i, Constant.NO_PRGRAM_JP, Programs.ProgramSetting.Setting.Programs));
            }
            return ret;
        }

        public void Init(ProgramSettingViewModel father)
        {
            this.Programs = father;
            // Depends on GenerateTabchilds having run, because schedule is only assigned there.
            schedule.Init(this);
            // Self-assignment: the getter builds the list if it is still null, and the result then
            // passes through the setter's SetProperty.
            ListWeeklySetting = ListWeeklySetting;
        }

        public void UpdateWeeklySetting()
        {
            // Rebuilds the weekly item view models from the schedule and writes them back to it as
            // a list.
            ObservableCollection<WeeklyScheduleSettingItemViewModel> lastest = schedule.GenerateWeeklySettingItemVMs();
            schedule.SetWeeklySchedule(lastest.ToList());
        }
        public void UpdateHolidaySetting()
        {
            schedule.UpdateHoliday();
        }
    }
}
