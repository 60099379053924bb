/*
 * Drives a yearly schedule tab that shows six consecutive months in a grid of two rows and three
 * columns, and keeps those months in step with the shared program settings reached through
 * Father.Programs.ProgramSetting. LoadMonthVMFromSetting builds the month panels by slicing the
 * day-by-day Schedules list, using each month's day offset from StartTime. The navigation commands
 * move currentmonth by six months or to a chosen year, then rebuild that grid. Weekly, holiday and
 * duration changes are first written to ProgramSetting and then pushed to every enabled month
 * panel, so the panels and the stored setting stay aligned. Init can only run once the father's
 * Tabchilds list holds entries 0, 1 and 2, because it casts them to this class and to the holiday
 * and weekly popup view models and shares collections with them.
 */
#region using

using WELVINIA.Controls.WELVINIASchedule.Control;
using WELVINIA.Controls.WELVINIASchedule.ViewModel.ProgramSetting.Schedule;
using WELVINIA.Framework.AudioLibrary;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using Constant = WELVINIA.Framework.Domain.ProgramSetting.Schedule.Constant;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.Behavior;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.App.View;
using WELVINIA.App.Model.ProgramSetting;
using WELVINIA.App.ViewModel.ProgramSetting.Schedule;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using DateTime = System.DateTime;
using UserControl = System.Windows.Controls.UserControl;
#endregion

namespace WELVINIA.App.ViewModel
{
    /// <summary>
    /// The start month is held between February 2015 and August 2050, so the six panels, which
    /// begin one month before it, always stay within January 2015 to December 2050.
    /// </summary>
    public class ScheduleViewModel : WorkspaceViewModel
    {
        private Thread newThread;
        private ShowProgress showWait;
        /// <summary>
        /// List of monthviewmodel
        /// </summary>
        private ObservableCollection<MonthViewViewModel> listmonthviewmodel;
        /// <summary>
        /// Holds the list most recently built by LoadMonthVMFromSetting; ret_ClearAllSelectedDate
        /// walks this list, not ListMonthViewModel, when it clears selections.
        /// </summary>
        private ObservableCollection<MonthViewViewModel> ret = new ObservableCollection<MonthViewViewModel>();
        /// <summary>
        /// Parent tab whose Programs.ProgramSetting holds the stored schedules, programs, weekly
        /// and holiday data that almost every method here reads or writes; it must be set before
        /// any month is generated, or the Father dereference throws.
        /// </summary>
        public TabMainScheduleViewModel Father { get; set; }

        /// <summary>
        /// Tabname
        /// </summary>
        public override string DisplayName
        {
            get { return Framework.Resources.Properties.Resources.GroupboxYearlySchedule; }
        }

        /// <summary>
        /// get current year
        /// </summary>
        public int Year
        {
            // Reads currentmonth, so it is only meaningful after the father-taking constructor,
            // Init, or the lazy ListMonthViewModel getter has set that field.
            get { return currentmonth.Year; }
        }

        /// <summary>
        /// Day zero for the Schedules list: a month's first schedule sits at the day offset from
        /// this date to the first of that month.
        /// </summary>
        DateTime StartTime = new DateTime(2015, 1, 1);
        DateTime EndTime = new DateTime(2050, 12, 31);

        /// <summary>
        /// Created only when ListPrograms is read before any program list has been assigned.
        /// </summary>
        ComboboxProgramViewModel comboboxprogramviewmodel;

        /// <summary>
        /// Current month
        /// </summary>
        private WELVINIAMonth currentmonth;

        /// <summary>
        /// Supplies the day offsets that GenerateMonthVMFromSetting uses as Schedules indices.
        /// </summary>
        DateTimeUtil datetimeutil = new DateTimeUtil();
        int year = DateTime.Now.Year;
        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public ScheduleViewModel()
        {
            // Leaves Father and currentmonth unset; Init is what later fills this instance from a
            // parent.
            IsShowChildForm = false;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ScheduleViewModel(TabMainScheduleViewModel father)
        {
            IsEnablePreviousMonth = true;
            IsEnableNextMonth = true;
            Father = father;
            currentmonth = WELVINIAMonth.GetCurrentMonth();
            // Writes the backing field directly, so no ListMonthViewModel change notification is
            // raised during construction.
            listmonthviewmodel = LoadMonthVMFromSetting(currentmonth);
            // The father's program list is assigned by reference, so this view model and the
            // settings share one collection.
            ListPrograms = father.Programs.ProgramSetting.Setting.Programs;

            // Each stored weekly entry is a program index; LoadWeeklyScheduleSettings turns it
            // into an item view model bound to that program and wires that item's change event
            // back to SetWeeklySchedule.
            WeeklySettingItemVMs = LoadWeeklyScheduleSettings(Father.Programs.ProgramSetting.Setting.WeeklySchedules);
            // The plain WeeklySettingItem list mirrors the Setting of each item view model, in the
            // same order.
            ListWeeklySettingItems = new ObservableCollection<WeeklySettingItem>(WeeklySettingItemVMs.Select(p => p.Setting));

            IsShowChildForm = false;
        }
        #endregion

        /// <summary>
        /// Rebuilds all state from father, as the father-taking constructor does, and then links
        /// the sibling tabs. The weekly popup at Tabchilds[2] receives the same item view model
        /// collection. The holiday popup at Tabchilds[1] receives every stored holiday schedule
        /// converted to an item view model. Tabchilds[0] receives the holiday settings collection
        /// that the holiday popup exposes.
        /// </summary>
        public void Init(TabMainScheduleViewModel father)
        {
            Father = father;
            currentmonth = WELVINIAMonth.GetCurrentMonth();
            ListMonthViewModel = LoadMonthVMFromSetting(currentmonth);
            ListPrograms = father.Programs.ProgramSetting.Setting.Programs;


            // Assigns the backing field, so no WeeklySettingItemVMs notification is raised here;
            // the same collection is then handed to the weekly popup.
            weeklySettingItemVMs = LoadWeeklyScheduleSettings(Father.Programs.ProgramSetting.Setting.WeeklySchedules);
            ListWeeklySettingItems = new ObservableCollection<WeeklySettingItem>(WeeklySettingItemVMs.Select(p => p.Setting));

            // The father and ListWeeklySettingItems now share this exact collection instance.
            father.ListWeeklySetting = ListWeeklySettingItems;


            // Rebuilds holidayScheduleSettings from the holidays recorded on individual day
            // schedules, before the popups are linked.
            DownLoadHolidayScheduleSettings();


            ((WeeklyScheduleSettingPopupViewModel)(Father.Tabchilds[2])).WeeklySettingItems = weeklySettingItemVMs;

            ((HolidayScheduleSettingPopupViewModel)(Father.Tabchilds[1])).Allholidayschedules = new ObservableCollection<HolidayScheduleSettingItemViewModel>(GetFromHolidaySchedules(Father.Programs.ProgramSetting.Setting.HolidayScheduleDatas.HolidaySchedules));
            ((ScheduleViewModel)(Father.Tabchilds[0])).HolidayScheduleSettings = ((HolidayScheduleSettingPopupViewModel)(Father.Tabchilds[1])).HolidayScheduleSettings;
        }

        #region Fields

        /// <summary>
        /// Is enable previous Month
        /// </summary>
        private bool isEnablePreviousMonth;

        /// <summary>
        /// Is Enable next month
        /// </summary>
        private bool isEnableNextMonth;

        /// <summary>
        /// Flag to indicates that the middle of do right click --> childform visibility
        /// true if childform visbility doesn't change
        /// </summary>
        private bool isShowChildForm;
        /// <summary>
        /// IsContextMenuMode
        /// </summary>
        private bool isContextMenuMode;

        /// <summary>
        /// Next Month Command
        /// </summary>
        private ICommand nextmonthCommad;

        /// <summary>
        /// Previous Month Command
        /// </summary>
        private ICommand previousmonthCommand;

        /// <summary>
        /// Programs
        /// </summary>
        private ObservableCollection<WELVINIAProgram> programs;

        /// <summary>
        /// Selected program
        /// </summary>
        private WELVINIAProgram selectedProgram;

        /// <summary>
        /// Current month command
        /// </summary>
        private ICommand currentMonthCommand;

        /// <summary>
        /// List Weekly
        /// </summary>
        private ObservableCollection<WeeklyScheduleSettingItemViewModel> weeklySettingItemVMs;

        private ObservableCollection<WeeklySettingItem> listWeeklySettingItems;

        /// <summary>
        /// currentYear
        /// </summary>
        private int currentYear;

        /// <summary>
        /// Jumo to year command
        /// </summary>
        private ICommand jumptoYearCommand;

        /// <summary>
        /// Dictionary of year
        /// </summary>
        private Dictionary<int, string> years;

        private ObservableCollection<HolidayScheduleSettingItemViewModel> holidayScheduleSettings;
        private List<HolidaySchedule> holidaySchedules;

        #endregion
        #region property
        /// <summary>
        /// Is Enable previous Month
        /// </summary>
        public bool IsEnablePreviousMonth
        {
            set
            {
                SetProperty(ref isEnablePreviousMonth, value, "IsEnablePreviousMonth");
            }
            get
            {
                return isEnablePreviousMonth;
            }
        }

        /// <summary>
        /// Is Enable next month
        /// </summary>
        public bool IsEnableNextMonth
        {
            set
            {
                SetProperty(ref isEnableNextMonth, value, "IsEnableNextMonth");
            }
            get
            {
                return isEnableNextMonth;
            }
        }

        /// <summary>
        /// Flag to indicates that the middle of do right click --> childform visibility
        /// true if childform visbility doesn't change
        /// </summary>
        public bool IsShowChildForm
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

        /// <summary>
        /// IsContextMenuMode
        /// </summary>
        public bool IsContextMenuMode
        {
            set
            {
                SetProperty(ref isContextMenuMode, value, "IsContextMenuMode");
            }
            get
            {
                return isContextMenuMode;
            }
        }
        #endregion
        #region calendar navigation
        /// <summary>
        /// Next Month Command
        /// </summary>
        public ICommand NextMonthCommand
        {
            get
            {
                if (nextmonthCommad == null)
                {
                    // The command bound here moves the window six months forward, not one.
                    nextmonthCommad = new DelegateCommand((param) => OnNext6MonthCommand());
                }
                return nextmonthCommad;
            }
        }

        /// <summary>
        /// Previous Month Command
        /// </summary>
        public ICommand PreviousMonthCommand
        {
            get
            {
                if (previousmonthCommand == null)
                {
                    // Moves the window six months back through OnPrevious6MonthCommand.
                    previousmonthCommand = new DelegateCommand((param) => OnPrevious6MonthCommand());
                }
                return previousmonthCommand;
            }
        }

        /// <summary>
        /// On next 6 month 
        /// </summary>
        private void OnNext6MonthCommand()
        {
            // Moves six months ahead and clamps at August 2050, the last start month whose window,
            // ending four months later, stays within December 2050. Example: April 2050 plus six
            // gives October 2050, which the check resets to August 2050, and the next button is
            // disabled; February 2050 plus six gives August 2050 exactly and also disables it.
            IsEnableNextMonth = false;
            currentmonth = WELVINIAMonth.AddMonth(currentmonth, 6);
            if (currentmonth.Year > 2050 || (currentmonth.Month > 8 && currentmonth.Year == 2050))
            {
                currentmonth.Year = 2050;
                currentmonth.Month = 8;
            }
            // Rebuilds all six panels from the stored settings for the new window.
            ListMonthViewModel = LoadMonthVMFromSetting(currentmonth);
            // Any forward move leaves an earlier month to return to, so previous is re-enabled.
            IsEnablePreviousMonth = true;
            IsEnableNextMonth = (currentmonth.Month == 8 && currentmonth.Year == 2050) ? false : true;
        }

        /// <summary>
        /// On previous 6 month command
        /// </summary>
        private void OnPrevious6MonthCommand()
        {
            // Moves six months back and clamps at February 2015, because the window starts one
            // month earlier and January 2015 is day zero of Schedules. Example: June 2015 minus
            // six gives December 2014, whose year is below 2015, so it becomes February 2015 and
            // previous is disabled; July 2015 minus six gives January 2015, which the second
            // condition also lifts to February.
            currentmonth = WELVINIAMonth.AddMonth(currentmonth, -6);
            if (currentmonth.Year < 2015 || (currentmonth.Month == 1 && currentmonth.Year == 2015))
            {
                currentmonth.Month = 2;
                currentmonth.Year = 2015;
            }
            ListMonthViewModel = LoadMonthVMFromSetting(currentmonth);
            IsEnableNextMonth = true;
            IsEnablePreviousMonth = (currentmonth.Month == 2 && currentmonth.Year == 2015) ? false : true;
        }
        #endregion
        #region Show Wait Window
        /// <summary>
        /// Stops the worker thread and waits for it to end, then closes the wait window; each step
        /// is skipped when its reference is null.
        /// </summary>
        private void showWait_CancelHandler()
        {
            if (newThread != null)
            {
                newThread.Abort();
                newThread.Join();
            }
            if (showWait != null)
                showWait.Close();
        }
        #endregion
        #region Weekly Program Schedule


        /// <summary>
        /// Load Weekly schedule settings
        /// </summary>
        private ObservableCollection<WeeklyScheduleSettingItemViewModel> LoadWeeklyScheduleSettings(ObservableCollection<int> weeklysetting)
        {
            // Builds one item view model per stored entry, passing the position as the weekday
            // index and the entry value as a program index; an empty source gives an empty
            // collection.
            ObservableCollection<WeeklyScheduleSettingItemViewModel> ret = new ObservableCollection<WeeklyScheduleSettingItemViewModel>();
            for (int i = 0; i < weeklysetting.Count; i++)
            {
                ret.Add(GenerateFromWeeklySchedules(i, weeklysetting[i]));
            }
            return ret;
        }

        /// <summary>
        /// weeklysettingindex indexes the Programs list, so a value outside its range throws. The
        /// handler added here makes any program change in the item rewrite the whole weekly
        /// schedule through SetWeeklySchedule.
        /// </summary>
        private WeeklyScheduleSettingItemViewModel GenerateFromWeeklySchedules(int index, int weeklysettingindex)
        {
            WeeklyScheduleSettingItemViewModel ret = new WeeklyScheduleSettingItemViewModel();
            WeeklySettingItem setting = new WeeklySettingItem(index, Father.Programs.ProgramSetting.Setting.Programs[weeklysettingindex], Father.Programs.ProgramSetting.Setting.Programs); ;
            ret.Setting = setting;
            ret.UpdateSelectedProgram += ret_UpdateSelectedProgram;
            return ret;
        }

        /// <summary>
        /// Ignores the program passed in and republishes every weekly item, so the stored setting
        /// and all enabled month panels pick up the change.
        /// </summary>
        void ret_UpdateSelectedProgram(WELVINIAProgram obj)
        {
            SetWeeklySchedule(WeeklySettingItemVMs.ToList());
        }

        #endregion

        #region MonthView

        public ObservableCollection<MonthViewViewModel> LoadMonthVMFromSetting(WELVINIAMonth month)
        {
            // Replaces the ret field, so later ClearAllSelectedDate events scan this new set.
            // Panels are laid out row by row: the month before the given month, the month itself
            // and the next at row 0, then the following three at row 1. Example: for March 2020
            // the panels are February through July 2020.
            ret = new ObservableCollection<MonthViewViewModel>();
            WELVINIAMonth previous, current, next, nnext, nnnext;
            previous = WELVINIAMonth.PreviousMonth(month);
            next = WELVINIAMonth.NextMonth(month);
            nnext = WELVINIAMonth.NextMonth(next);
            nnnext = WELVINIAMonth.NextMonth(nnext);
            ret.Add(GenerateMonthVMFromSetting(previous, 0, 0));
            ret.Add(GenerateMonthVMFromSetting(month, 0, 1));
            ret.Add(GenerateMonthVMFromSetting(next, 0, 2));
            ret.Add(GenerateMonthVMFromSetting(nnext, 1, 0));
            ret.Add(GenerateMonthVMFromSetting(nnnext, 1, 1));

            var nnnnx = WELVINIAMonth.NextMonth(nnnext);
            ret.Add(GenerateMonthVMFromSetting(nnnnx, 1, 2));
            return ret;
        }

        public MonthViewViewModel GenerateMonthVMFromSetting(WELVINIAMonth month, int row, int col)
        {
            // index is the day offset of the month's first day from StartTime, and the loop copies
            // one Schedules entry per calendar day from there, for example 28 entries for February
            // 2015; a month reaching past the end of Schedules throws an out-of-range error.
            int index = datetimeutil.GetNumberDay(StartTime, new DateTime(month.Year, month.Month, 1));
            ObservableCollection<WELVINIAScheduleModel> ret1 = new ObservableCollection<WELVINIAScheduleModel>();
            for (int i = 0; i < DateTime.DaysInMonth(month.Year, month.Month); i++)
            {
                ret1.Add(Father.Programs.ProgramSetting.Setting.Schedules[(i + index)]);
            }
            MonthViewViewModel ret2 = new MonthViewViewModel(this, month, row, col);
            ret2.Schedules = ret1;
            // Holiday dates are worked out per month by ProgramSetting from the stored holiday
            // list.
            ret2.Holidays = new ObservableCollection<DateTime>(Father.Programs.ProgramSetting.GetListHolidaysByMonth(Father.Programs.ProgramSetting.Setting.HolidayScheduleDatas.HolidaySchedules, month));
            // Each panel reports selection clearing and child form visibility back to this view
            // model, which coordinates them across all panels.
            ret2.ClearAllSelectedDate += ret_ClearAllSelectedDate;
            ret2.ShowChildForm += ret_ShowChildForm;
            return ret2;
        }

        /// <summary>
        /// Relays a panel's request, so the flag follows whichever panel raised it last.
        /// </summary>
        void ret_ShowChildForm(bool isShow)
        {
            IsShowChildForm = isShow;
        }

        /// <summary>
        /// Clears the selection on every panel in ret whose month compares unequal to the sender's
        /// month, so selections do not stay in other panels.
        /// </summary>
        void ret_ClearAllSelectedDate(object sender, EventArgs e)
        {
            if (ret != null)
                foreach (var item in ret)
                {
                    if (item.month != ((MonthViewViewModel)sender).month)
                    {
                        item.ClearSelectedDate();
                    }
                }
        }
        /// <summary>
        /// List of month view model
        /// </summary>
        public ObservableCollection<MonthViewViewModel> ListMonthViewModel
        {
            get
            {
                // The lazy path builds panels through GenerateMonthVMs, which attaches no
                // schedules or holidays and also resets currentmonth to today's month.
                if (listmonthviewmodel == null)
                {
                    listmonthviewmodel = GenerateMonthVMs(WELVINIAMonth.GetCurrentMonth());
                }
                return listmonthviewmodel;
            }
            set
            {
                SetProperty(ref listmonthviewmodel, value, "ListMonthViewModel");

            }
        }

        /// <summary>
        /// Programs
        /// </summary>
        public ObservableCollection<WELVINIAProgram> ListPrograms
        {
            get
            {
                // Without a list assigned from the father, programs come from a new
                // ComboboxProgramViewModel; the setter raises no change notification.
                if (programs == null)
                {
                    comboboxprogramviewmodel = new ComboboxProgramViewModel();
                    programs = comboboxprogramviewmodel.Programs;
                }
                return programs;
            }
            set
            {
                programs = value;
            }
        }

        /// <summary>
        /// Selected program
        /// </summary>
        public WELVINIAProgram SelectedProgram
        {
            get { return selectedProgram; }
            // Assigning a program applies it at once to every enabled month panel through
            // SetYearlySchedule.
            set
            {
                selectedProgram = value;
                SetYearlySchedule(selectedProgram);
            }
        }
        private ObservableCollection<MonthViewViewModel> GenerateMonthVMs(WELVINIAMonth month)
        {

            // Same six-month layout as LoadMonthVMFromSetting, but the panels are created with no
            // schedules or holidays attached and no event handlers subscribed.
            ObservableCollection<MonthViewViewModel> months = new ObservableCollection<MonthViewViewModel>();
            currentmonth = month;
            WELVINIAMonth previous, current, next, nnext, nnnext;
            current = month;
            previous = WELVINIAMonth.PreviousMonth(current);
            next = WELVINIAMonth.NextMonth(current);
            nnext = WELVINIAMonth.NextMonth(next);
            nnnext = WELVINIAMonth.NextMonth(nnext);
            current = WELVINIAMonth.GetCurrentMonth();

            months.Add(new MonthViewViewModel(this, previous, 0, 0));
            months.Add(new MonthViewViewModel(this, month, 0, 1));
            months.Add(new MonthViewViewModel(this, next, 0, 2));
            months.Add(new MonthViewViewModel(this, nnext, 1, 0));
            months.Add(new MonthViewViewModel(this, nnnext, 1, 1));
            months.Add(new MonthViewViewModel(this, WELVINIAMonth.NextMonth(nnnext), 1, 2));
            return months;
        }
        /// <summary>
        /// Disabled panels are skipped here and in the other Set methods, so they keep their
        /// previous data.
        /// </summary>
        public void SetYearlySchedule(WELVINIAProgram program)
        {
            foreach (var item in ListMonthViewModel)
            {
                if (item.Enable)
                {
                    item.SetYearlySchedules(program);
                }
            }
        }
        /// <summary>
        /// CurrentMonthCommand
        /// </summary>
        public ICommand CurrentMonthCommand
        {
            get
            {
                if (currentMonthCommand == null)
                {
                    currentMonthCommand = new DelegateCommand((param) => onCurrentMonthCommand());
                }
                return currentMonthCommand;
            }
        }

        /// <summary>
        /// Returns to today's month: setting CurrentYear triggers a jump to this year through its
        /// setter, and the later steps rebuild the window from currentmonth. Exceptions become a
        /// generic error dialog instead of propagating.
        /// </summary>
        private void onCurrentMonthCommand()
        {
            try
            {
                CurrentYear = System.DateTime.Now.Year;
                currentmonth = WELVINIAMonth.GetCurrentMonth();
                ListMonthViewModel = LoadMonthVMFromSetting(currentmonth);
                OnJumpToYearCommand(CurrentYear);
            }
            catch (Exception e)
            {
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }

        #endregion

        #region Weekly Program Schedule

        /// <summary>
        /// List Weeklys
        /// </summary>
        public ObservableCollection<WeeklyScheduleSettingItemViewModel> WeeklySettingItemVMs
        {
            get
            {
                // Falls back to seven placeholder items, indices 0 to 6, each with no program,
                // when nothing has been loaded.
                if (weeklySettingItemVMs == null)
                {
                    weeklySettingItemVMs = GenerateWeeklySettingItemVMs();
                }
                return weeklySettingItemVMs;
            }

            set
            {
                weeklySettingItemVMs = value;
                OnPropertyChanged("WeeklySettingItemVMs");
            }
        }

        /// <summary>
        /// Generate list weeklysetting view model
        /// </summary>
        public ObservableCollection<WeeklyScheduleSettingItemViewModel> GenerateWeeklySettingItemVMs()
        {
            List<WeeklyScheduleSettingItemViewModel> ret = new List<WeeklyScheduleSettingItemViewModel>();
            // Seven entries, one per weekday index, each set to the no-program constant and
            // offered the full ListPrograms list.
            for (int i = 0; i < 7; i++)
            {
                WeeklyScheduleSettingItemViewModel item = new WeeklyScheduleSettingItemViewModel()
                                                              {
                                                                  Setting =
                                                                      new WeeklySettingItem(i,
                                                                          Constant.NO_PRGRAM_JP,
                                                                          ListPrograms)
                                                              };
                ret.Add(item);
            }
            return new ObservableCollection<WeeklyScheduleSettingItemViewModel>(ret);
        }

        /// <summary>
        /// Set Weekly Schedule
        /// </summary>
        /// <param name="listWeeklyschedules"></param>
        public void SetWeeklySchedule(List<WeeklyScheduleSettingItemViewModel> listWeeklyschedules)
        {

            // The steps run in order: the item list is replaced, converted to plain items, saved
            // into ProgramSetting, shared with the father and with this view model's list, and
            // only then applied to enabled month panels. A null argument throws at the first line,
            // because the collection constructor rejects null.
            WeeklySettingItemVMs = new ObservableCollection<WeeklyScheduleSettingItemViewModel>(listWeeklyschedules);
            List<WeeklySettingItem> ret = GetListWeeklyItem(listWeeklyschedules);
            Father.Programs.ProgramSetting.SetWeeklySchedules(ret);
            Father.ListWeeklySetting = new ObservableCollection<WeeklySettingItem>(ret);

            ListWeeklySettingItems = new ObservableCollection<WeeklySettingItem>(ret);
            OnPropertyChanged("ListWeeklySettingItems");
            foreach (MonthViewViewModel item in ListMonthViewModel)
            {
                if (item.Enable)
                {
                    item.SetWeeklySchedules(ret);
                }

            }
        }

        /// <summary>
        /// Copies only each item's index and selected program into new WeeklySettingItem objects;
        /// null input yields null.
        /// </summary>
        private List<WeeklySettingItem> GetListWeeklyItem(List<WeeklyScheduleSettingItemViewModel> listweeklymodel)
        {

            if (listweeklymodel == null)
            {
                return null;
            }
            List<WeeklySettingItem> ret = new List<WeeklySettingItem>();

            foreach (WeeklyScheduleSettingItemViewModel item in listweeklymodel)
            {
                var tmp = new WeeklySettingItem(item.Setting.Index, item.Setting.SelectedProgram);
                ret.Add(tmp);
            }
            return ret;
        }
        #endregion

        #region Holiday program Schedule 

        /// <summary>
        /// Clears holiday schedules from every month from 2015 to 2050 before the new list is
        /// stored, then recomputes the holiday dates of each enabled panel.
        /// </summary>
        public void SetHolidaySchedule(List<HolidaySchedule> listholidayschedules)
        {

            DeleteAllHolidaySchedules();
            Father.Programs.ProgramSetting.SetHolidaySchedules(listholidayschedules);
            foreach (MonthViewViewModel item in ListMonthViewModel)
            {
                if (item.Enable)
                {
                    item.SetHolidaySchedules(listholidayschedules);
                    var rethol = new ObservableCollection<DateTime>();
                    List<HolidaySchedule> inmonthholiday = new List<HolidaySchedule>();
                    // A date-range holiday belongs to the month when the month keys,
                    // year*12+month, satisfy start <= month <= end. Example: a range from 28
                    // December 2020 to 3 January 2021 gives start 24252 and end 24253, and January
                    // 2021 has key 24253, so the range is kept. Any other holiday must match both
                    // the month and the year of its Date.
                    foreach (HolidaySchedule holiday in listholidayschedules)
                    {
                        if (holiday is DateRangeHolidaySchedule)
                        {
                            DateRangeHolidaySchedule _tmp = (DateRangeHolidaySchedule)holiday;
                            if ((_tmp.StartDate.Year * 12 + _tmp.StartDate.Month) <= (item.month.Year * 12 + item.month.Month) &&
                               (_tmp.EndDate.Year * 12 + _tmp.EndDate.Month) >= (item.month.Year * 12 + item.month.Month))
                            {
                                inmonthholiday.Add(holiday);
                            }
                        }
                        else
                            if (holiday.Date.Month == item.month.Month)
                                if ((holiday.Date.Year == item.month.Year))
                                {
                                    inmonthholiday.Add(holiday);
                                }
                    }
                    if (inmonthholiday != null)
                        foreach (HolidaySchedule h in inmonthholiday)
                        {
                            if (h is DateRangeHolidaySchedule)
                            {
                                // Walks the range one day at a time and keeps only days inside
                                // this panel's month, so the example range adds 1, 2 and 3 January
                                // 2021.
                                for (DateTime i = ((DateRangeHolidaySchedule)h).StartDate; i <= ((DateRangeHolidaySchedule)h).EndDate; i = i.AddDays(1))
                                {
                                    if (i.Month == item.month.Month && i.Year == item.month.Year)
                                        rethol.Add(i);
                                }
                            }
                            else
                                rethol.Add(h.Date);
                        }
                    // Replaces the panel's holiday list with the dates found; an empty list means
                    // no holidays in that month.
                    item.Holidays = rethol;
                }
            }
        }
        #endregion
        /// <summary>
        /// ListWeeklySetting
        /// </summary>
        public ObservableCollection<WeeklySettingItem> ListWeeklySettingItems
        {
            get
            {
                if (listWeeklySettingItems == null)
                {
                    // Same seven no-program placeholders as GenerateWeeklySettingItemVMs, but as
                    // plain items.
                    listWeeklySettingItems = GenerateWeeklySettingItem();
                }
                return listWeeklySettingItems;
            }

            set
            {
                listWeeklySettingItems = value;
                OnPropertyChanged("ListWeeklySettingItems");
            }
        }

        /// <summary>
        /// Generate Weekly setting item
        /// </summary>
        /// <returns>Weekly setting item</returns>
        private ObservableCollection<WeeklySettingItem> GenerateWeeklySettingItem()
        {
            ObservableCollection<WeeklySettingItem> ret = new ObservableCollection<WeeklySettingItem>();

            for (int i = 0; i < 7; i++)
            {
                ret.Add(new WeeklySettingItem(i, Constant.NO_PRGRAM_JP, ListPrograms));
            }
            return ret;
        }
        /// <summary>
        /// Current year
        /// </summary>
        public int CurrentYear
        {
            get
            {
                // Zero means the year was never set, so today's year is reported.
                if (currentYear == 0)
                    return DateTime.Now.Year;
                else
                    return currentYear;
            }
            set
            {
                // Every assignment jumps to the year, even when the value is unchanged.
                SetProperty(ref currentYear, value, "CurrentYear");
                OnJumpToYearCommand(currentYear);
            }
        }

        /// <summary>
        /// go to current year command
        /// </summary>
        public ICommand JumpToYearCommand
        {
            get
            {
                if (jumptoYearCommand == null)
                {
                    // Jumps to whatever CurrentYear returns, which is today's year if it was never
                    // set.
                    jumptoYearCommand = new DelegateCommand((param) => OnJumpToYearCommand(CurrentYear));
                }
                return jumptoYearCommand;
            }
        }

        private void OnJumpToYearCommand(int currentYear)
        {
            try
            {
                // Picks the window's start month: today's month for the current year, February for
                // 2015 so the window does not begin before January 2015, and January for any other
                // year. Example: choosing 2018 sets January 2018, so the panels show December 2017
                // through May 2018. Any error shows a generic dialog, and the displayed grid is
                // not replaced.
                if (currentYear == System.DateTime.Today.Year)
                {
                    currentmonth = new WELVINIAMonth(System.DateTime.Today.Month, currentYear);
                    IsEnablePreviousMonth = true;
                    IsEnableNextMonth = true;
                }
                else if (currentYear == 2015)
                {
                    currentmonth = new WELVINIAMonth(2, currentYear);
                    IsEnablePreviousMonth = false;
                    // Next stays enabled unless the start month is August 2050.
                    IsEnableNextMonth = (currentmonth.Month == 8 && currentmonth.Year == 2050) ? false : true;
                }
                else
                {
                    currentmonth = new WELVINIAMonth(1, currentYear);
                    IsEnablePreviousMonth = true;
                    IsEnableNextMonth = (currentmonth.Month == 8 && currentmonth.Year == 2050) ? false : true;
                }
                ListMonthViewModel = LoadMonthVMFromSetting(currentmonth);

            }
            catch
            {
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }

        /// <summary>
        /// Dictionary of year
        /// </summary>
        public Dictionary<int, string> Years
        {
            get
            {
                if (years == null)
                {
                    years = new Dictionary<int, string>();
                    // Year options run from 2015 through 2050 inclusive, 36 entries, keyed by year
                    // with a localized year label.
                    for (int i = 2015; i < 2051; i++)
                    {
                        years.Add(i, i + " " + Framework.Resources.Properties.Resources.LabelYear);
                    }
                }
                return years;
            }
        }


        /// <summary>
        /// Delete all holiday schedule exsit
        /// </summary>
        public void DeleteAllHolidaySchedules()
        {
            try
            {
                // Builds a panel for each of the 432 months from January 2015 to December 2050
                // only to call its DeleteAllHolidaySchedules; the first failure stops the loop and
                // shows an error dialog.
                for (int i = 2015; i <= 2050; i++)
                    for (int j = 1; j <= 12; j++)
                    {
                        var reso = GenerateMonthVMFromSetting(new WELVINIAMonth() { Year = i, Month = j }, 0, 0);
                        reso.DeleteAllHolidaySchedules();
                    }
            }
            catch (Exception e)
            {
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }

        /// <summary>
        /// Stores the durations in ProgramSetting first, then applies them to each enabled panel.
        /// </summary>
        internal void SetScheduleDuration(List<WELVINIAScheduleModel> schedules)
        {
            Father.Programs.ProgramSetting.SetScheduleDuration(schedules);
            foreach (MonthViewViewModel item in ListMonthViewModel)
            {
                if (item.Enable)
                {
                    item.SetScheduleDuration(schedules);
                }
            }
        }


        /// <summary>
        /// Same as the other overload, passing overwriteholiday through to ProgramSetting and to
        /// each enabled panel.
        /// </summary>
        internal void SetScheduleDuration(List<WELVINIAScheduleModel> schedules, bool overwriteholiday)
        {
            Father.Programs.ProgramSetting.SetScheduleDuration(schedules, overwriteholiday);

            foreach (MonthViewViewModel item in ListMonthViewModel)
            {
                if (item.Enable)
                {
                    item.SetScheduleDuration(schedules, overwriteholiday);
                }
            }
        }

        public ObservableCollection<HolidayScheduleSettingItemViewModel> HolidayScheduleSettings
        {
            get
            {
                // Loaded on first read; if loading fails, an error dialog is shown and null is
                // returned.
                if (holidayScheduleSettings == null)
                {
                    LoadHolidayScheduleSettings();
                }
                return holidayScheduleSettings;
            }


            set
            {
                holidayScheduleSettings = value;
                OnPropertyChanged("HolidayScheduleSettings");
            }
        }
        /// <summary>
        /// Caches the stored holiday list and converts each entry into a settings item view model.
        /// </summary>
        private void LoadHolidayScheduleSettings()
        {
            try
            {
                holidaySchedules = Father.Programs.ProgramSetting.HolidaySchedules;
                List<HolidayScheduleSettingItemViewModel> list = GetFromHolidaySchedules(holidaySchedules);
                holidayScheduleSettings = new ObservableCollection<HolidayScheduleSettingItemViewModel>(list);

            }
            catch (Exception e)
            {
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }

        /// <summary>
        /// Unlike LoadHolidayScheduleSettings, builds the items from holidays found on the per-day
        /// schedules rather than from the holiday list, though that list is still cached in
        /// holidaySchedules.
        /// </summary>
        private void DownLoadHolidayScheduleSettings()
        {
            try
            {
                holidaySchedules = Father.Programs.ProgramSetting.HolidaySchedules;
                var list = GetHolidaySchedulesFromSchedules();
                holidayScheduleSettings = new ObservableCollection<HolidayScheduleSettingItemViewModel>(list);

            }
            catch (Exception e)
            {
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }

        /// <summary>
        /// Scans every day schedule and keeps only those whose GetHolidaySchedule returns non-null,
        /// creating disabled items with that holiday's date and program.
        /// </summary>
        private List<HolidayScheduleSettingItemViewModel> GetHolidaySchedulesFromSchedules()
        {
            List<HolidayScheduleSettingItemViewModel> ret = new List<HolidayScheduleSettingItemViewModel>();
            for (int i = 0; i < Father.Programs.ProgramSetting.Setting.Schedules.Count; i++)
            {
                HolidaySchedule tmp = Father.Programs.ProgramSetting.Setting.Schedules[i].GetHolidaySchedule();
                if (tmp != null)
                {
                    HolidayScheduleSettingItemViewModel reti = new HolidayScheduleSettingItemViewModel(ListPrograms) { Enable = false, Date = tmp.Date, SelectedProgram = tmp.Program };
                    ret.Add(reti);
                }
            }
            return ret;
        }

        /// <summary>
        /// Maps the holiday's concrete type to a Type label and SelectedTypeOfDay: 1 for date
        /// ranges, 2 for fixed day-of-week holidays, 0 for the rest, with unknown types labelled as
        /// fixed-date. A date range returns a fully built item straight away; every other type
        /// shares the assignments at the end, where start and end both equal Date. Null input
        /// returns null.
        /// </summary>
        public HolidayScheduleSettingItemViewModel GetFromHolidaySchedule(HolidaySchedule holidayschedule)
        {
            HolidayScheduleSettingItemViewModel item = new HolidayScheduleSettingItemViewModel(ListPrograms);
            if (holidayschedule == null)
            {
                return null;
            }
            string type = null;
            byte typeoftype = 0;
            if (holidayschedule is FixedDateSingleDayHolidaySchedule)
            {
                item.Type = @"FixedDateSingleDayHolidaySchedule";
                item.SelectedTypeOfDay = 0;
            }
            else if (holidayschedule is DateRangeHolidaySchedule)
            {
                type = @"DateRangeHolidaySchedule";
                typeoftype = 1;
                DateRangeHolidaySchedule _tmp = (DateRangeHolidaySchedule)holidayschedule;
                return new HolidayScheduleSettingItemViewModel(false, type, holidayschedule.Date, _tmp.StartDate, _tmp.EndDate, ListPrograms, holidayschedule.Program, holidayschedule.Description, holidayschedule.HolidayScheduleType, typeoftype, holidayschedule.EffectingYear);
            }
            else if (holidayschedule is FixedDayOfWeekSingleDayHoliday)
            {
                item.Type = @"FixedDayOfWeekSingleDayHoliday";
                item.SelectedTypeOfDay = 2;
                // Only this type carries day of week, month and week number, taken from Date and
                // from the holiday's Week.
                item.Day = holidayschedule.Date.DayOfWeek;
                item.Month = holidayschedule.Date.Month;
                item.Week = ((FixedDayOfWeekSingleDayHoliday)holidayschedule).Week;
            }
            else if (holidayschedule is DetermintedAnnuallySingleDayHoliday)
            {
                item.Type = @"DetermintedAnnuallySingleDayHoliday";
                item.SelectedTypeOfDay = 0;
            }
            else if (holidayschedule is SandwichedDaySingleDayHoliday)
            {
                item.Type = @"SandwichedDaySingleDayHoliday";
                item.SelectedTypeOfDay = 0;
            }
            else if (holidayschedule is SubstitudeDaySingleDayHoliday)
            {
                item.Type = @"SubstitudeDaySingleDayHoliday";
                item.SelectedTypeOfDay = 0;
            }
            else
            {
                item.Type = @"FixedDateSingleDayHolidaySchedule";
                item.SelectedTypeOfDay = 0;
            }
            item.Date = holidayschedule.Date;
            item.StartDate = holidayschedule.Date;
            item.EndDate = holidayschedule.Date;
            item.SelectedProgram = holidayschedule.Program;
            item.Description = holidayschedule.Description;
            item.SelectedType = holidayschedule.HolidayScheduleType;
            item.SelectedEffectYear = holidayschedule.EffectingYear;
            return item;
        }

        /// <summary>
        /// Keeps the source order and length; null input returns null, and any null entry becomes a
        /// null item.
        /// </summary>
        private List<HolidayScheduleSettingItemViewModel> GetFromHolidaySchedules(List<HolidaySchedule> listholidayschedules)
        {
            if (listholidayschedules == null)
            {
                return null;
            }
            List<HolidayScheduleSettingItemViewModel> ret = new List<HolidayScheduleSettingItemViewModel>();
            for (int i = 0; i < listholidayschedules.Count; i++)
            {
                ret.Add(GetFromHolidaySchedule(listholidayschedules[i]));
            }
            return ret;
        }

        /// <summary>
        /// Null or empty input returns null rather than an empty collection. An item is kept when
        /// either its Date or its StartDate falls in the year, so a range starting in that year
        /// counts even when its Date does not.
        /// </summary>
        public SortableObservableCollection<HolidayScheduleSettingItemViewModel> GetHolidaySchedulesByYear(ObservableCollection<HolidayScheduleSettingItemViewModel> allholidayschedules, int year)
        {
            if (allholidayschedules == null)
            {
                return null;
            }
            if (allholidayschedules.Count == 0)
            {
                return null;
            }
            SortableObservableCollection<HolidayScheduleSettingItemViewModel> ret = new SortableObservableCollection<HolidayScheduleSettingItemViewModel>();
            foreach (HolidayScheduleSettingItemViewModel item in allholidayschedules)
            {
                if (item.Date.Year != year)
                    if (item.StartDate.Year != year)
                    {
                        continue;
                    }
                ret.Add(item);
            }
            return ret;
        }

        /// <summary>
        /// Asks the holiday popup at Tabchilds[1] to refresh its grid; this relies on the same tab
        /// order that Init uses.
        /// </summary>
        public void UpdateHoliday()
        {
            ((HolidayScheduleSettingPopupViewModel)(Father.Tabchilds[1])).UpdategridHoliday();
        }
    }
}
