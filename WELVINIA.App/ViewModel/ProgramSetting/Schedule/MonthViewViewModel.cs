/*
 * View model for one month cell of a schedule calendar. The constructor creates one schedule entry
 * per day of the month, and the month as a whole is marked editable only if it is the current
 * month or later. Calendar selections, whether dragged or a whole weekday, go into a shared
 * selected-date collection. Those dates open a modal duration popup, whose callbacks apply or
 * delete yearly schedules on days that are both matched and enabled, then clear the selection.
 * Weekly, holiday and duration updates come in through public methods that walk the same day list
 * and raise a change notification for Schedules.
 */
using WELVINIA.App.Model.ProgramSetting;
using WELVINIA.App.View.ProgramSetting.Schedule;
using WELVINIA.Controls.WELVINIASchedule;
using WELVINIA.Controls.WELVINIASchedule.Control;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using Constant = WELVINIA.Framework.Domain.ProgramSetting.Schedule.Constant;
using WELVINIA.Framework.Resources.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace WELVINIA.App.ViewModel.ProgramSetting.Schedule
{
    public class MonthViewViewModel : BindableBase
    {
        /// <summary>
        /// Set to true while ChooseDayCommand refills the selection, so that any SelectionCommand
        /// run during that time returns at once instead of opening a second popup.
        /// </summary>
        private bool isSeelctedAllWeek;

        public event ShowChildFormHandler ShowChildForm;

        public event EventHandler ClearAllSelectedDate;

        /// <summary>
        /// Title, StartDate, EndDate, WeekendOfMonth and the weekday commands all read this month.
        /// </summary>
        public WELVINIAMonth month;

        private WELVINIAMonth current_month;

        private WELVINIAProgram activeprogram;

        /// <summary>
        /// Holds the current selection. SelectionCommand stores the control's own collection here,
        /// ChooseDayCommand stores a copy, and the popup delete handler stores a new collection;
        /// clearing it therefore may also empty the control's selection.
        /// </summary>
        private ObservableCollection<System.DateTime> listdateselected;

        private ScheduleViewModel father;

        private SettingDurationPopup settingDurationPopup;

        /// <summary>
        /// Column and Row are the cell's position and are set only by the constructor.
        /// </summary>
        public int Column { get; private set; }

        /// <summary>
        /// [Column,Row br/]In the Month infomation
        /// </summary>
        public int Row { get; private set; }

        /// <summary>
        /// True when this month is the current month or a later one.
        /// </summary>
        public bool Enable { get; set; }

        public MonthViewViewModel()
        {
        }

        /// <summary>
        /// Title of calendar
        /// </summary>
        public string Title
        {
            // Builds the title from the year, a localized year label, the month number and a
            // localized month label.
            get { return month.Year + Resources.LabelYear + month.Month + Resources.LabelMonth; }
        }

        public List<DateTime> WeekendOfMonth
        {
            get
            {
                return DateTimeUtils.GetDatesWeekendOfMonth(month.Year, month.Month);
            }
        }


        private DateTime startdate;
        private DateTime enddate;

        private ObservableCollection<WELVINIAScheduleModel> schedulesMonth;

        private ObservableCollection<DateTime> holidays;

        public DateTime StartDate
        {
            get
            {
                // Derived from month each time it is read, using the first day of that month as
                // input.
                return datetimeutil.FirstDayOfMonth(new DateTime(month.Year, month.Month, 1));
            }
            set { startdate = value; }
        }

        public DateTime EndDate
        {
            get
            {
                return datetimeutil.LastDayOfMonth(new DateTime(month.Year, month.Month, 1));
            }
            set { enddate = value; }
        }
        /// <summary>
        /// Field initializers run before the constructor body, so the constructor can use this
        /// helper.
        /// </summary>
        private DateTimeUtil datetimeutil = new DateTimeUtil();

        public MonthViewViewModel(ScheduleViewModel father, WELVINIAMonth month, int row, int col)
        {
            this.father = father;
            this.Row = row;
            this.Column = col;
            this.month = month;

            current_month = WELVINIAMonth.GetCurrentMonth();

            // Example: if the current month is 5 of year Y, then month 7 of Y and month 3 of Y+1
            // are enabled, but month 3 of Y is not.
            if ((current_month.Month <= month.Month && current_month.Year == month.Year) || current_month.Year < month.Year)
            {
                Enable = true;
            }
            else
            {
                Enable = false;
            }

            var listdate = datetimeutil.GetDatesOfMonth(month);

            if (schedulesMonth == null)
                schedulesMonth = new ObservableCollection<WELVINIAScheduleModel>();

            foreach (var date in listdate)
            {
                // For a midnight date, Now minus one day is later than yesterday and earlier than
                // today, so today and later days get true as the third argument and earlier days
                // get false.
                if (date > System.DateTime.Now.AddDays(-1))
                    schedulesMonth.Add(new WeeklySchedule(date, Constant.NO_PRGRAM, true));
                else
                    schedulesMonth.Add(new WeeklySchedule(date, Constant.NO_PRGRAM, false));
            }
        }

        /// <summary>
        /// The setter raises no change notification, so the update methods below call
        /// OnPropertyChanged("Schedules") themselves after changing entries.
        /// </summary>
        public ObservableCollection<WELVINIAScheduleModel> Schedules
        {
            get
            {
                if (schedulesMonth == null)
                    schedulesMonth = new ObservableCollection<WELVINIAScheduleModel>();
                return schedulesMonth;
            }
            set { schedulesMonth = value; }
        }

        public ObservableCollection<DateTime> Holidays
        {
            get
            {
                if (holidays == null)
                    holidays = new ObservableCollection<DateTime>();
                return holidays;
            }
            set { SetProperty(ref holidays, value); }
        }

        private ICommand selectionCommand;

        public ICommand SelectionCommand
        {
            get
            {
                // Raises ClearAllSelectedDate with null args so other listeners drop their
                // selections, then takes the parameter as this month's selection. If the parameter
                // is not a SelectedDatesCollection, the cast gives null and OnYearLyCommand does
                // nothing.
                return selectionCommand ?? (selectionCommand = new DelegateCommand(param =>
                {
                    if (isSeelctedAllWeek)
                        return;
                    if (ClearAllSelectedDate != null)
                        ClearAllSelectedDate(this, null);

                    this.listdateselected = param as SelectedDatesCollection;
                    OnYearLyCommand();
                }));
            }
        }

        /// <summary>
        /// Applies each holiday schedule to the day whose Date is exactly equal and whose entry is
        /// enabled. Unlike IsExistDayInHoliday, the time of day must match too.
        /// </summary>
        public void SetHolidaySchedules(List<HolidaySchedule> holidayschedules)
        {
            foreach (var item in holidayschedules)
            {
                for (int i = 0; i < schedulesMonth.Count; i++)
                {
                    if ((schedulesMonth[i].Date == item.Date) & schedulesMonth[i].Enable)
                        schedulesMonth[i].UpdateSchedule(item);
                }
            }
            OnPropertyChanged("Schedules");
        }

        public void SetYearlySchedules(WELVINIAProgram program)
        {
            // The program is stored even when the method returns early because the selection is
            // empty.
            activeprogram = program;
            if (listdateselected == null || listdateselected.Count < 1)
                return;

            // The list sent to ProgramSetting holds every selected date. Only enabled entries of
            // this month with a matching date are updated locally.
            var yearlySchedules = new List<YearlySchedule>();
            foreach (var item in listdateselected)
            {
                YearlySchedule _yearly_ = new YearlySchedule()
                {
                    Date = item,
                    Program = program
                };
                yearlySchedules.Add(_yearly_);

                for (int i = 0; i < schedulesMonth.Count; i++)
                {
                    if ((schedulesMonth[i].Date == item) & schedulesMonth[i].Enable)
                    {
                        WELVINIAScheduleModel schedule = schedulesMonth[i];
                        if (null != schedule)
                        {
                            schedulesMonth[i].UpdateSchedule(new YearlySchedule(item, activeprogram));
                        }
                    }
                }
            }
            father.Father.Programs.ProgramSetting.SetYearlySchedules(yearlySchedules);

            OnPropertyChanged("Schedules");
        }

        /// <summary>
        /// item.Index is compared with DayOfWeek as an integer, where Sunday is 0 and Saturday is
        /// 6. For example, Index 1 updates every enabled Monday entry with that item's program.
        /// </summary>
        public void SetWeeklySchedules(List<WeeklySettingItem> weeklySettingItems)
        {
            foreach (var item in weeklySettingItems)
            {
                for (int i = 0; i < schedulesMonth.Count; i++)
                {
                    if (((int)schedulesMonth[i].Date.DayOfWeek == item.Index) && (schedulesMonth[i].Enable))
                    {
                        schedulesMonth[i].UpdateSchedule(new WeeklySchedule(schedulesMonth[i].Date, item.SelectedProgram));
                    }
                }
            }
            OnPropertyChanged("Schedules");
        }

        private ICommand chooseDayCommand;

        public ICommand ChooseDayCommand
        {
            get
            {
                // Releases mouse capture, replaces the control's selection with every date of the
                // chosen weekday in this month, then opens the popup while the flag blocks
                // SelectionCommand.
                return chooseDayCommand ?? (chooseDayCommand = new DelegateCommand(param =>
                {
                    if (param is SelectedDatesByDayOfWeekParameter)
                    {
                        System.Windows.Input.Mouse.Capture(null);
                        isSeelctedAllWeek = true;
                        var selecteddate = ((SelectedDatesByDayOfWeekParameter)param).SelectedDates;
                        var day = ((SelectedDatesByDayOfWeekParameter)param).DayOfWeek;
                        selecteddate.Clear();
                        foreach (var date in datetimeutil.ChooseDay(day, month))
                        {
                            selecteddate.Add(date);
                        }
                        // A copy is taken so that clearing the control's collection afterwards
                        // leaves the dates the popup and its delete handler rely on.
                        listdateselected = new ObservableCollection<DateTime>(selecteddate);
                        OnYearLyCommand();
                        // ShowDialog inside OnYearLyCommand blocks, so the flag is reset and the
                        // control's selection cleared only after the popup closes.
                        isSeelctedAllWeek = false;
                        selecteddate.Clear();
                    }
                }));
            }
        }

        private ICommand unChooseDayCommand;

        public ICommand UnChooseDayCommand
        {
            get
            {
                // Removes this month's dates of the given weekday from the stored selection.
                // listdateselected must already be set, because it is used without a null check.
                return unChooseDayCommand ?? (unChooseDayCommand = new DelegateCommand(param =>
                {
                    if (param is SelectedDatesByDayOfWeekParameter)
                    {
                        var selecteddate = ((SelectedDatesByDayOfWeekParameter)param).SelectedDates;
                        var day = ((SelectedDatesByDayOfWeekParameter)param).DayOfWeek;

                        var temp = datetimeutil.ChooseDay(day, month);

                        foreach (var date in temp)
                        {
                            if (listdateselected.Contains(date))
                                listdateselected.Remove(date);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Each YearlySchedule carries only a Date, which is enough for ProgramSetting to delete
        /// it. Enabled local entries with a matching date drop their yearly schedule.
        /// </summary>
        public void DeleteYearlySchedule()
        {
            if (listdateselected != null)
            {
                var yearlySchedules = new List<YearlySchedule>();
                foreach (var item in listdateselected)
                {
                    YearlySchedule _yearly_ = new YearlySchedule()
                    {
                        Date = item,
                    };
                    yearlySchedules.Add(_yearly_);

                    for (int i = 0; i < schedulesMonth.Count; i++)
                    {
                        if ((schedulesMonth[i].Date == item) & schedulesMonth[i].Enable)
                        {
                            schedulesMonth[i].DeleteYearlySchedule();
                        }
                    }
                }
                father.Father.Programs.ProgramSetting.DeleteYearlySchedules(yearlySchedules);
            }
            // Raises the notification and clears the selection even when there was no selection to
            // delete.
            OnPropertyChanged("Schedules");
            ClearSelectedDate();
        }

        /// <summary>
        /// Set duration time to selected date schedule
        /// </summary>
        /// <param name="schedules"></param>
        internal void SetScheduleDuration(List<WELVINIAScheduleModel> schedules)
        {
            for (int i = 0; i < schedulesMonth.Count; i++)
            {
                for (int j = 0; j < schedules.Count; j++)
                {
                    if ((schedulesMonth[i].Date == schedules[j].Date) & schedulesMonth[i].Enable)
                    {
                        schedulesMonth[i].UpdateSchedule(schedules[j]);
                    }
                }
            }
            OnPropertyChanged("Schedules");
            ClearSelectedDate();
        }

        internal void SetScheduleDuration(List<WELVINIAScheduleModel> schedules, bool overwriteholiday)
        {
            for (int i = 0; i < schedulesMonth.Count; i++)
            {
                for (int j = 0; j < schedules.Count; j++)
                {
                    // With overwriteholiday false, days whose calendar date appears in Holidays
                    // keep their current schedule.
                    if (overwriteholiday)
                    {
                        if ((schedulesMonth[i].Date == schedules[j].Date) & schedulesMonth[i].Enable)
                        {
                            schedulesMonth[i].UpdateSchedule(schedules[j]);
                        }
                    }
                    else
                    {
                        if ((schedulesMonth[i].Date == schedules[j].Date) & schedulesMonth[i].Enable)
                        {
                            if (!IsExistDayInHoliday(schedulesMonth[i].Date, Holidays))
                            {
                                schedulesMonth[i].UpdateSchedule(schedules[j]);
                            }
                        }
                    }
                }
            }
            OnPropertyChanged("Schedules");
            ClearSelectedDate();
        }

        /// <summary>
        /// Check whether the date is in the holiday list
        /// </summary>
        /// <param name="date"></param>
        /// <param name="listdate"></param>
        /// <returns></returns>
        public bool IsExistDayInHoliday(DateTime date, ObservableCollection<DateTime> listdate)
        {
            for (int i = 0; i < listdate.Count; i++)
            {
                if (listdate[i].Date == date.Date)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Covers every entry, disabled ones included, and raises no Schedules notification;
        /// callers refresh the view themselves.
        /// </summary>
        internal void DeleteAllHolidaySchedules()
        {
            for (int i = 0; i < schedulesMonth.Count; i++)
            {
                schedulesMonth[i].DeleteHolidaySchedule();
            }
        }

        /// <summary>
        /// Clears in place rather than replacing, so the same collection object stays shared with
        /// whoever holds it.
        /// </summary>
        public void ClearSelectedDate()
        {
            if (listdateselected != null)
                listdateselected.Clear();
        }

        private ICommand yearLyCommand;

        public ICommand YearLyCommand
        {
            get
            {
                return yearLyCommand ?? (yearLyCommand = new DelegateCommand((param) =>
                {
                    OnYearLyCommand();
                }));
            }
        }

        private void OnYearLyCommand()
        {
            // Only dates from today onward are sent to the popup. If every selected date is in the
            // past, no popup opens.
            if (listdateselected != null && listdateselected.Count > 0)
            {
                // ToList makes a new list, so the in-place sort in checkDatetimeRange does not
                // reorder listdateselected.
                List<DateTime> listselecteddate = listdateselected.Where(p => p >= DateTime.Today).ToList();
                if (listselecteddate.Count == 0)
                    return;

                // ShowChildForm(true) is raised before the dialog opens and is paired with
                // ShowChildForm(false) in viewmodel_OnRequestCloseView.
                if (ShowChildForm != null)
                    ShowChildForm(true);
                settingDurationPopup = new SettingDurationPopup();
                // The third argument tells the popup whether the selected dates form one unbroken
                // run of days.
                var viewmodel = new SettingDurationViewModel(father, listselecteddate, checkDatetimeRange(listselecteddate));
                settingDurationPopup.DataContext = viewmodel;
                viewmodel.OnRequestCloseView += viewmodel_OnRequestCloseView;
                viewmodel.DeleteYearLySchedule += viewmodel_DeleteYearLySchedule;
                settingDurationPopup.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                // The popup is placed at a fixed offset from Position instead of being centred.
                settingDurationPopup.Top = Position.Top + 260;
                settingDurationPopup.Left = Position.Left + 390;
                // Modal: this call returns only after the popup window is closed.
                settingDurationPopup.ShowDialog();
            }
        }

        /// <summary>
        /// The popup view model must pass its date list as sender; any other sender type makes the
        /// cast throw.
        /// </summary>
        private void viewmodel_DeleteYearLySchedule(object sender, EventArgs e)
        {
            if (CustomMessageBox.ShowDialog(
                    Resources.ConfirmDeleteYearlySchedule,
                    Resources.TitleMessageQuestion, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Exclamation) ==
                WELVINIAMessageBoxResult.Yes)
            {
                // Replaces the selection with the popup's dates, so the delete covers exactly what
                // the popup was showing.
                listdateselected = new ObservableCollection<DateTime>((List<DateTime>)sender);
                DeleteYearlySchedule();
                ClearSelectedDate();
            }
        }

        /// <summary>
        /// Restores the parent form state, then closes the popup if one was created.
        /// </summary>
        private void viewmodel_OnRequestCloseView(object sender, EventArgs e)
        {
            if (null != ShowChildForm)
                ShowChildForm(false);
            settingDurationPopup?.Close();
        }

        /// <summary>
        /// Sorts the caller's list in place and expects at least one date; an empty list would fail
        /// at index 0. A single date returns false.
        /// </summary>
        private bool checkDatetimeRange(List<DateTime> listdateselected)
        {
            // sort date list before
            listdateselected.Sort();
            if (listdateselected.Count == 1)
            {
                return false;
            }

            DateTime dateTime = listdateselected[0];
            for (int i = 1; i < listdateselected.Count; i++)
            {
                // Each date must be exactly one day after the one before it. For days 3, 4, 5 the
                // result is true; days 3, 5 or the duplicate pair 3, 3 return false.
                if (listdateselected[i] != dateTime.AddDays(1))
                {
                    return false;
                }
                dateTime = listdateselected[i];
            }
            return true;
        }

        private ICommand deleteYearLyCommand;

        public ICommand DeleteYearLyCommand
        {
            get
            {
                return deleteYearLyCommand ?? (deleteYearLyCommand = new DelegateCommand((param) =>
                {
                    OnDeleteYearLyCommand();
                }));
            }
        }

        /// <summary>
        /// Deletes only after the user confirms. Any exception during the dialog or the delete is
        /// caught and shown as an operation-failed message.
        /// </summary>
        private void OnDeleteYearLyCommand()
        {
            try
            {
                if (CustomMessageBox.ShowDialog(
                        Resources.ConfirmDeleteYearlySchedule,
                        Resources.TitleMessageQuestion, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Question) ==
                    WELVINIAMessageBoxResult.Yes)
                {
                    DeleteYearlySchedule();
                    ClearSelectedDate();
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }
    }
}
