/*
 * Backs a dialog that applies or removes yearly schedule entries over a date range, limited to the
 * weekdays the user ticks. The parent ScheduleViewModel is shared by every constructor and
 * supplies the programs unless a list is passed in. The range constructor sorts the chosen dates,
 * takes the first and last as StartDate and EndDate, and ticks all seven weekdays. Set and Delete
 * both turn the range and ticked weekdays into concrete dates through DateTimeUtil. Set wraps each
 * date in a YearlySchedule for SelectedProgram and passes the list to the parent, while Delete
 * hands the dates to DeleteYearLySchedule subscribers; each then raises the close request.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Controls.WELVINIASchedule.Control;
using System.Collections.ObjectModel;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.Validation;
using WELVINIA.Infrastructure.Enums;

namespace WELVINIA.App.ViewModel.ProgramSetting.Schedule
{
    class SettingDurationViewModel : BindableBase
    {
        private bool isOverwriteHoliday;
        private ICommand commandChangeOverwrite;
        private ICommand commandSet;
        private ICommand commandCancel;
        private bool isCheckSun;
        private bool isCheckMon;
        private bool isCheckTue;
        private bool isCheckWed;
        private bool isCheckThu;
        private bool isCheckFri;
        private bool isCheckSat;
        private ICommand commandDelete;
        /// <summary>
        /// Raised by OnCommandDelete with the list of dates as the sender argument and null as the
        /// event args.
        /// </summary>
        private event EventHandler confirmDelete;
        /// <summary>
        /// Expands a date range into the dates of one weekday and merges date lists for
        /// getDayOfWeekSeleced.
        /// </summary>
        private DateTimeUtil datetimeutil = new DateTimeUtil();

        /// <summary>
        /// Subscribers get the List&lt;DateTime&gt; of dates to delete as sender, not this view
        /// model, so they must cast sender to read the dates.
        /// </summary>
        public event EventHandler DeleteYearLySchedule
        {
            add { confirmDelete += value; }
            remove { confirmDelete -= value; }
        }

        /// <summary>
        /// StartDate and EndDate keep their DateTime.Now field defaults here, and no weekday is
        /// ticked until the user or code sets one.
        /// </summary>
        public SettingDurationViewModel(ScheduleViewModel scheduleviewmodel, ObservableCollection<WELVINIAProgram> listprograms)
        {
            scheduleViewModel = scheduleviewmodel;
            ListPrograms = listprograms;
        }

        /// <summary>
        /// Same as the constructor above, but the program list is taken from the parent schedule
        /// view model.
        /// </summary>
        public SettingDurationViewModel(ScheduleViewModel scheduleviewmodel)
        {
            scheduleViewModel = scheduleviewmodel;
            ListPrograms = scheduleviewmodel.ListPrograms;
        }

        /// <summary>
        /// Sort works in place, so the caller's list is reordered too; an empty list makes the
        /// index 0 read throw. Example: dates {Mar 5, Mar 1, Mar 3} sort to give StartDate Mar 1
        /// and EndDate Mar 5.
        /// </summary>
        public SettingDurationViewModel(ScheduleViewModel scheduleviewmodel,List<DateTime> listdateselected, bool isDatetimeRange)
        {
            listdateselected.Sort();
            StartDate = listdateselected[0];
            EndDate = listdateselected[listdateselected.Count - 1];
            scheduleViewModel = scheduleviewmodel;
            ListPrograms = scheduleViewModel.ListPrograms;
            IsDatetimeRange = isDatetimeRange;
            listDates = listdateselected;
            // Ticks all seven weekdays through their public setters, so every date in the range is
            // included unless the user unticks some.
            SetCheckDay();
        }

	    #region Property

        public bool IsDatetimeRange { get; set; }
        
        #region Date Property

        /// <summary>
        /// These year, month and day properties raise no change notification, so a bound view is
        /// not told when code assigns them.
        /// </summary>
        private int selectedStartYear=2015;

        public int SelectedStartYear
        {
            get { return selectedStartYear; }
            set { selectedStartYear = value; }
        }
        private int selectedStartMonth=1;

        public int SelectedStartMonth
        {
            get { return selectedStartMonth; }
            set { selectedStartMonth = value; }
        }
        private int selectedStartDay=1;

        public int SelectedStartDay
        {
            get { return selectedStartDay; }
            set { selectedStartDay = value; }
        }
        private int selectedStopYear=2015;

        public int SelectedStopYear
        {
            get { return selectedStopYear; }
            set { selectedStopYear = value; }
        }
        private int selectedStopMonth=1;

        public int SelectedStopMonth
        {
            get { return selectedStopMonth; }
            set { selectedStopMonth = value; }
        }
        private int selectedStopDay=1;

        public int SelectedStopDay
        {
            get { return selectedStopDay; }
            set { selectedStopDay = value; }
        }

        #region Date

        private ObservableCollection<int> years;

        /// <summary>
        /// Built once on first read and then reused: the loop stops before 2050, giving the 35
        /// years 2015 through 2049.
        /// </summary>
        public ObservableCollection<int> Years
        {
            get { 
                if (years == null) {
                    years = new ObservableCollection<int>();
                    for (int y = 2015; y < 2050; y++) {
                        years.Add(y);
                    }
                }
                return years; 
            }
        }

        private ObservableCollection<int> months;

        /// <summary>
        /// Built once on first read, holding the months 1 through 12.
        /// </summary>
        public ObservableCollection<int> Months
        {
            get
            {
                if (months == null)
                {
                    months = new ObservableCollection<int>();
                    for (int i = 1; i < 13; i++)
                    {
                        months.Add(i);
                    }
                }
                return months;

            }
        }

        private ObservableCollection<int> days;

        /// <summary>
        /// Always holds 1 through 31; the list does not depend on the selected month or year.
        /// </summary>
        public ObservableCollection<int> Days
        {
            get
            {
                if (days == null)
                {
                    days = new ObservableCollection<int>();
                    for (int i = 1; i < 32; i++)
                    {
                        days.Add(i);
                    }
                }
                return days;
            }
            
        }

	    #endregion

        #endregion

        #region IsOverwriteHoliday
        /// <summary>
        /// Passed to SetScheduleDuration when Set runs; the setter raises no change notification.
        /// </summary>
        public bool IsOverwriteHoliday
        {
            get { return isOverwriteHoliday; }
            set { isOverwriteHoliday = value; }
        }
        #endregion

        #region Commands

        public ICommand CommadChangeOverwrite
        {
            get
            {
                if (commandChangeOverwrite == null)
                {
                    commandChangeOverwrite = new DelegateCommand(param => OnChangeOverwriteCommand());
                }
                return commandChangeOverwrite;
            }
        }

        /// <summary>
        /// Flips the backing field directly, so no PropertyChanged is raised for
        /// IsOverwriteHoliday.
        /// </summary>
        private void OnChangeOverwriteCommand()
        {
            isOverwriteHoliday = !isOverwriteHoliday;
        }

        public ICommand CommandSet
        {
            get
            {
                if (commandSet == null) {
                    commandSet = new DelegateCommand(param => OnSetSettingDuration());
                }
                return commandSet;
            }
        }

        #endregion

        //StartDate and FinishDate
        private DateTime startdate = DateTime.Now;
        /// <summary>
        /// Used together with EndDate by both Set and Delete; SetProperty notifies the view on
        /// change.
        /// </summary>
        public DateTime StartDate
        {
            get { return startdate; }
            set
            {
                SetProperty(ref startdate, value, "StartDate");
            }
        }

        private DateTime enddate = DateTime.Now;
        public DateTime EndDate
        {
            get { return enddate; }
            set
            {
                SetProperty(ref enddate, value, "EndDate");
            }
        }

        /// <summary>
        /// Checks run in a fixed order: valid range, then at least one date from the ticked
        /// weekdays, then a selected program. The first failure shows one error dialog and leaves
        /// this dialog open with nothing applied.
        /// </summary>
        private void OnSetSettingDuration()
        {
            List<WELVINIAScheduleModel> listscheduletoset = new List<WELVINIAScheduleModel>();
            if (Validation.IsValidRangeTime(StartDate, EndDate).Code == ErrorCode.None)
            {
                List<DateTime> listdateofweekseleted = getDayOfWeekSeleced();
                if (listdateofweekseleted.Count > 0)
                {
                    if (SelectedProgram != null)
                    {
                        for (int i = 0; i < listdateofweekseleted.Count; i++){
                            // One YearlySchedule per date returned by getDayOfWeekSeleced, all
                            // sharing the same SelectedProgram.
                            listscheduletoset.Add(new YearlySchedule(listdateofweekseleted[i], SelectedProgram));
                        } 
                        scheduleViewModel.SetScheduleDuration(listscheduletoset, isOverwriteHoliday);
                        // Close is requested only after SetScheduleDuration returns; if that call
                        // throws, no close event is raised.
                        OnClose();
                    }
                    else
                    {
                        CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.PLEASE_SELECT_PROGRAM));
                    }
                }
                else
                {
                    CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.PLEASE_SELECT_DAY_OF_WEEK));
                }
            }
            else
            {
                CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.END_LONGER_START));
            }
        }

        /// <summary>
        /// Reads the weekday backing fields and, for each ticked day from Sunday to Saturday,
        /// merges that weekday's dates within StartDate and EndDate into the running list. With no
        /// day ticked the result is empty, which both Set and Delete treat as nothing to do.
        /// </summary>
        private List<DateTime> getDayOfWeekSeleced()
        {
            List<DateTime> listdate = new List<DateTime>();
            if (isCheckSun)
            {
                List<DateTime> listdateofsunday = datetimeutil.GetListDateBetweenStartAndEnd(StartDate, EndDate, DayOfWeek.Sunday);
                listdate = datetimeutil.AddTwoListDates(listdate, listdateofsunday);
            }
            if (isCheckMon)
            {
                List<DateTime> listdateofmonday = datetimeutil.GetListDateBetweenStartAndEnd(StartDate, EndDate, DayOfWeek.Monday);
                listdate = datetimeutil.AddTwoListDates(listdate, listdateofmonday);
            }
            if (isCheckTue)
            {
                List<DateTime> listdateoftuesday = datetimeutil.GetListDateBetweenStartAndEnd(StartDate, EndDate, DayOfWeek.Tuesday);
                listdate = datetimeutil.AddTwoListDates(listdate, listdateoftuesday);
            }
            if (isCheckWed)
            {
                List<DateTime> listdateofwednesday = datetimeutil.GetListDateBetweenStartAndEnd(StartDate, EndDate, DayOfWeek.Wednesday);
                listdate = datetimeutil.AddTwoListDates(listdate, listdateofwednesday);
            }
            if (isCheckThu)
            {
                List<DateTime> listdateofthursday = datetimeutil.GetListDateBetweenStartAndEnd(StartDate, EndDate, DayOfWeek.Thursday);
                listdate = datetimeutil.AddTwoListDates(listdate, listdateofthursday);
            }
            if (isCheckFri)
            {
                List<DateTime> listdateoffriday = datetimeutil.GetListDateBetweenStartAndEnd(StartDate, EndDate, DayOfWeek.Friday);
                listdate = datetimeutil.AddTwoListDates(listdate, listdateoffriday);
            }
            if (isCheckSat)
            {
                List<DateTime> listdateofsaturday = datetimeutil.GetListDateBetweenStartAndEnd(StartDate, EndDate, DayOfWeek.Saturday);
                listdate = datetimeutil.AddTwoListDates(listdate, listdateofsaturday);
            }
            return listdate;
        }
        /// <summary>
        /// Programs offered for selection; either the list given to the constructor or the parent's
        /// own list.
        /// </summary>
        public ObservableCollection<WELVINIAProgram> ListPrograms { get; set; }
        /// <summary>
        /// Receives the built schedules through SetScheduleDuration; set by every constructor.
        /// </summary>
        private ScheduleViewModel scheduleViewModel;
        private List<DateTime> listDates;

        #region Close Request

        private event EventHandler<EventArgs> onRequestClose;
        public event EventHandler<EventArgs> OnRequestCloseView
        {
            add { onRequestClose += value; }
            remove { onRequestClose -= value; }
        }

        /// <summary>
        /// Both OnClose and Close raise the same event; the null check skips raising it when no
        /// view has subscribed.
        /// </summary>
        private void OnClose()
        {
            if (onRequestClose != null)
            {
                onRequestClose(this, EventArgs.Empty);
            }
        }

        private void Close()
        {
            if (onRequestClose != null)
            {
                onRequestClose(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Requests the close without applying or deleting anything.
        /// </summary>
        public ICommand CommandCancel
        {
            get
            {
                if (commandCancel == null)
                {
                    commandCancel = new DelegateCommand(param => Close());
                }
                return commandCancel;
            }
        }

        #endregion

        #region CheckDay

        /// <summary>
        /// Each weekday setter raises PropertyChanged so ticks made from code, as in SetCheckDay,
        /// reach the view.
        /// </summary>
        public bool IsCheckSun
        {
            get { return isCheckSun; }
            set { SetProperty(ref isCheckSun, value, "IsCheckSun"); }
        }
        public bool IsCheckMon
        {
            get { return isCheckMon; }
            set { SetProperty(ref isCheckMon, value, "IsCheckMon"); }
        }
        public bool IsCheckTue
        {
            get { return isCheckTue; }
            set { SetProperty(ref isCheckTue, value, "IsCheckTue"); }
        }
        public bool IsCheckWed
        {
            get { return isCheckWed; }
            set { SetProperty(ref isCheckWed, value, "IsCheckWed"); }
        }
        public bool IsCheckThu 
        { 
            get { return isCheckThu; }
            set { SetProperty(ref isCheckThu, value, "IsCheckThu"); }
        }
        public bool IsCheckFri
        {
            get { return isCheckFri; }
            set { SetProperty(ref isCheckFri, value, "IsCheckFri"); }
        }
        public bool IsCheckSat
        {
            get { return isCheckSat; }
            set { SetProperty(ref isCheckSat, value, "IsCheckSat"); }
        }

        #endregion

        /// <summary>
        /// A plain auto-property with no notification; Set refuses to run while it is null, but
        /// Delete does not read it.
        /// </summary>
        public WELVINIAProgram SelectedProgram { get; set; }

        #endregion

        #region CommandDelete

        /// <summary>
        /// Unlike Set, an invalid range or an empty date list does nothing here: no message is
        /// shown and the dialog stays open. When there are dates, the close is requested even if no
        /// one subscribed to the delete event.
        /// </summary>
        private void OnCommandDelete()
        {
            if (Validation.IsValidRangeTime(StartDate, EndDate).Code == ErrorCode.None)
            {
                List<DateTime> listdateofweekseleted = getDayOfWeekSeleced();
                if (listdateofweekseleted.Count > 0)
                {
                    if (confirmDelete != null) 
                    {
                        confirmDelete(listdateofweekseleted, null);
                    }
                    Close();
                }
            }
        }

        public ICommand CommandDelete
        {
            get
            {
                if (commandDelete == null)
                {
                    commandDelete = new DelegateCommand(param => OnCommandDelete());
                }
                return commandDelete;
            }
        }

        #endregion

        /// <summary>
        /// Goes through the public setters rather than the fields so the view shows every box as
        /// ticked.
        /// </summary>
        private void SetCheckDay()
        {
            IsCheckMon = true;
            IsCheckTue = true;
            IsCheckWed = true;
            IsCheckThu = true;
            IsCheckFri = true;
            IsCheckSat = true;
            IsCheckSun = true;
        }
    }
}
