/*
 * Backs a dialog that adds one holiday entry to a schedule popup, or modifies an existing one. A
 * constructor picks the mode: "Add", or "Modify", which preloads the fields from the chosen item.
 * The view binds three shape flags (single date, date range, nth weekday of a month), the fixed or
 * repeated flags and several selection lists. AddCommand runs OnAddNewHolidaySchedule, which calls
 * CheckValidation, builds a domain HolidaySchedule of the chosen shape, converts it through the
 * popup's GetFromHolidaySchedules and passes it to AddHolidaySchedule or UpdateHolidaySchedule
 * before raising OnRequestCloseView. The byte selections use 255 to mean "not chosen yet".
 */
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Framework.Network;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WELVINIA.Infrastructure.MVVM;
using System.Windows.Input;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.Validation;

namespace WELVINIA.App.ViewModel.ProgramSetting.Schedule
{
    public class HolidayScheduleAddViewModel : ViewModelBase
    {
        /// <summary>
        /// Position of the edited item in the popup's HolidayScheduleSettings, set only by the
        /// modify constructor. IndexOf gives -1 when the item is not in that collection.
        /// </summary>
        private int index = 0;
        Controls.WELVINIASchedule.Control.DateTimeUtil datetimeutil = new Controls.WELVINIASchedule.Control.DateTimeUtil();
        /// <summary>
        /// Calendar year the dialog works in. It bounds the date pickers through DatetimeStart and
        /// DatetimeEnd and decides the StartDate and EndDate placeholders.
        /// </summary>
        private int year = DateTime.Now.Year;
        /// <summary>
        /// Parent popup. It supplies the existing entries for validation and receives each added or
        /// updated item.
        /// </summary>
        public HolidayScheduleSettingPopupViewModel holidaySchedulePopupVM;
        /// <summary>
        /// Localized weekday names, Sunday first, so an index equals (int)DayOfWeek. Days is built
        /// from this array, and the modify constructor indexes Days with a date's DayOfWeek.
        /// </summary>
        private string[] days_jp = new string[] { Resources.Sunday, Resources.Monday, Resources.Tuesday, Resources.Wednesday, Resources.Thursday, Resources.Friday, Resources.Saturday };
        /// <summary>
        /// Mode string: "Add" or "Modify". With any other value, OnAddNewHolidaySchedule skips both
        /// build branches and only closes.
        /// </summary>
        private string action = "";
        /// <summary>
        /// Item being edited; null in add mode. Validation uses its ID to leave it out of the
        /// overlap checks, and the modify branches copy its SelectedProgram before replacing this
        /// field with the rebuilt item.
        /// </summary>
        private HolidayScheduleSettingItemViewModel editingHolidaySchedule;

        /// <summary>
        /// Cached label lists, built lazily by Days, Months and Weeks on first read.
        /// </summary>
        List<string> days;
        List<string> months;
        List<string> weeks;
        /// <summary>
        /// Labels currently selected in the view. Each setter below also parses its label into the
        /// matching int or DayOfWeek field.
        /// </summary>
        string selectedMonthStr;
        string selectedWeekStr;
        string selectedDayStr;

        /// <summary>
        /// Parsed values passed to FixedDayOfWeekSingleDayHolidayBuilder: selectedMonth 1–12,
        /// selectedWeek 1–5 where 5 is the last week. A value of 0 means the setter has not run.
        /// </summary>
        int selectedMonth;
        int selectedWeek;
        DayOfWeek selectedDay;

        /// <summary>
        /// default(DateTime) marks a date as not chosen yet. The StartDate and EndDate getters
        /// substitute a placeholder in that case.
        /// </summary>
        DateTime startDate = default(DateTime);
        DateTime endDate = default(DateTime);

        /// <summary>
        /// Parameterless constructor. It sets the same defaults as the others but assigns no popup
        /// and no action.
        /// </summary>
        public HolidayScheduleAddViewModel()
        {
            // The backing fields are written directly, so the IsCheckedFixed setter logic does not
            // run. That is why selectedEffectYear gets the 255 sentinel here rather than 0.
            isCheckedFixed = true;
            isCheckSingle = true;
            // 255 is the "unset" sentinel. Each matching getter replaces it with 0 on first read.
            selectedHolidayType = 255;
            selectedTypeOfDay = 255;
            selectedEffectYear = 255;
            isEnableHolidayTypeSelection = true;
        }
        /// <summary>
        /// Add-mode constructor. It starts from an empty form bounded to the given year.
        /// </summary>
        public HolidayScheduleAddViewModel(HolidayScheduleSettingPopupViewModel holidayscheduleVM, int year)
        {
            // Assigned through the property so that the DatetimeStart and DatetimeEnd
            // notifications are raised.
            Year = year;
            this.isCheckedFixed = true;
            this.isCheckSingle = true;
            this.selectedHolidayType = 255;
            this.selectedTypeOfDay = 255;
            this.selectedEffectYear = 255;
            isEnableHolidayTypeSelection = true;

            holidaySchedulePopupVM = holidayscheduleVM;
            holidaySchedules = new List<HolidaySchedule>();
            this.action = "Add";
        }
        /// <summary>
        /// Modify-mode constructor. It copies the selected item into the form fields according to
        /// the item's Type string.
        /// </summary>
        public HolidayScheduleAddViewModel(HolidayScheduleSettingPopupViewModel holidayscheduleVM, HolidayScheduleSettingItemViewModel selectedHolidaySchedule)
        {
            action = "Modify";
            this.index = holidayscheduleVM.HolidayScheduleSettings.IndexOf(selectedHolidaySchedule);
            // The year comes from the item's Date, so the pickers are bounded to the year the item
            // lives in.
            this.Year = selectedHolidaySchedule.Date.Year;

            editingHolidaySchedule = selectedHolidaySchedule;

            // The defaults are reset first; the IsCheckedFixed or IsCheckedRepeated setters below
            // then overwrite selectedEffectYear with 0 or 1.
            this.isCheckedFixed = true;
            this.isCheckSingle = true;
            this.selectedHolidayType = 255;
            this.selectedTypeOfDay = 255;
            this.selectedEffectYear = 255;
            isEnableHolidayTypeSelection = true;

            holidaySchedulePopupVM = holidayscheduleVM;
            Description = selectedHolidaySchedule.Description;
            // Both single-day kinds reopen as the single-date shape. Saving in that shape always
            // builds a FixedDateSingleDayHolidaySchedule.
            if (selectedHolidaySchedule.Type == "FixedDateSingleDayHolidaySchedule" || selectedHolidaySchedule.Type == "SandwichedDaySingleDayHoliday")
            {
                IsCheckSingle = true;
                // An effect year of 0 maps to fixed, and any other value to repeated. Setting
                // IsCheckedRepeated writes selectedEffectYear 1 but leaves isCheckedFixed as set
                // above.
                if (selectedHolidaySchedule.SelectedEffectYear == 0)
                    IsCheckedFixed = true;
                else
                    IsCheckedRepeated = true;
                this.StartDate = selectedHolidaySchedule.Date;
                this.SelectedTypeOfDay = selectedHolidaySchedule.SelectedTypeOfDay;
            }
            else if (selectedHolidaySchedule.Type == "DateRangeHolidaySchedule")
            {
                IsCheckDuration = true;
                if (selectedHolidaySchedule.SelectedEffectYear == 0)
                    IsCheckedFixed = true;
                else
                    IsCheckedRepeated = true;
                // Range items are loaded from StartDate and EndDate rather than from Date.
                this.StartDate = selectedHolidaySchedule.StartDate;
                this.EndDate = selectedHolidaySchedule.EndDate;
                this.SelectedTypeOfDay = selectedHolidaySchedule.SelectedTypeOfDay;
            }
            else if (selectedHolidaySchedule.Type == "FixedDayOfWeekSingleDayHoliday")
            {
                IsCheckDayOfWeek = true;

                //Get index from the chosen holiday then map to Months, Days, Weeks
                int dayNum;
                if (selectedHolidaySchedule.SelectedEffectYear == 0)
                    IsCheckedFixed = true;
                else
                    IsCheckedRepeated = true;
                // StartDate must be set first, because the weekday and month selections below are
                // derived from it.
                StartDate = selectedHolidaySchedule.Date;
                SelectedTypeOfDay = selectedHolidaySchedule.SelectedTypeOfDay;
                // Example: a Date that falls on a Monday gives dayNum 1, so Days[1] is Monday's
                // label. The SelectedDay setter then parses that label back into selectedDay.
                dayNum = (int)StartDate.DayOfWeek;
                SelectedDay = Days[dayNum];

                // Months is 0-based while Month is 1–12. Example: March gives Months[2], and the
                // setter strips the month label to leave selectedMonth 3.
                SelectedMonth = Months[StartDate.Month - 1];
                // Week is 1-based. Week 5 selects the fifth entry, the last-week label, which the
                // SelectedWeek setter maps back to 5. A Week outside 1–5 makes the indexer throw
                // ArgumentOutOfRangeException.
                SelectedWeek = Weeks[selectedHolidaySchedule.Week - 1];
            }
            else
            {
                // Any other Type string aborts construction.
                throw new Exception("Not supported holiday!");
            }
        }
        /// <summary>
        /// Each read returns a new ObservableCollection copied from the cached list, so changes to
        /// the returned collection never reach the cache.
        /// </summary>
        public ObservableCollection<string> Days
        {
            get
            {
                if (days == null)
                {
                    days = new List<string>();
                    // Exactly seven entries, taken in days_jp order so that the index matches
                    // DayOfWeek.
                    for (int i = 0; i < 7; i++)
                    {
                        days.Add(days_jp[i]);
                    }
                }
                return new ObservableCollection<string>(days);
            }
        }
        /// <summary>
        /// Labels from "1" to "12", each followed by LabelMonth. The SelectedMonth setter reverses
        /// this by removing LabelMonth and parsing the number. Like Days, each read returns a new
        /// copy.
        /// </summary>
        public ObservableCollection<string> Months
        {
            get
            {
                if (months == null)
                {
                    months = new List<string>();
                    for (int i = 1; i < 13; i++)
                    {
                        months.Add(i + Resources.LabelMonth);
                    }
                }
                return new ObservableCollection<string>(months);
            }
        }

        #region years
        /// <summary>
        /// DatetimeStart and DatetimeEnd are computed from Year, so changing Year must raise their
        /// notifications as well.
        /// </summary>
        public int Year
        {
            get { return year; }
            set
            {
                SetProperty<int>(ref year, value, "Year");
                OnPropertyChanged("DatetimeStart");
                OnPropertyChanged("DatetimeEnd");
                //datepicker binding
            }
        }
        /// <summary>
        /// Lower picker bound: 1 January of Year, created anew on each read.
        /// </summary>
        public DateTime DatetimeStart
        {
            get
            {
                return new DateTime(Year, 1, 1);
            }
        }
        /// <summary>
        /// Upper picker bound: 31 December of Year.
        /// </summary>
        public DateTime DatetimeEnd
        {
            get
            {
                return new DateTime(Year, 12, 31);
            }
        }
        #endregion

        /// <summary>
        /// Four numbered labels (a fixed prefix plus 1–4), then the last-week label. Index + 1
        /// equals the week number, and the last entry stands for 5.
        /// </summary>
        public ObservableCollection<string> Weeks
        {
            get
            {
                if (weeks == null)
                {
                    weeks = new List<string>();
                    for (int i = 1; i < 5; i++)
                    {
                        weeks.Add("第" + i);
                    }
                    weeks.Add("最終週");
                }
                return new ObservableCollection<string>(weeks);
            }
        }
        /// <summary>
        /// The setter raises no change notification. A null value throws at Replace, and text that
        /// does not leave a number after the label is removed makes Convert.ToInt16 throw
        /// FormatException. Example: "12" plus LabelMonth gives 12.
        /// </summary>
        public string SelectedMonth
        {
            get
            {
                return selectedMonthStr;
            }
            set
            {
                selectedMonthStr = value;
                string monthStr = selectedMonthStr.Replace(Resources.LabelMonth, "");
                selectedMonth = Convert.ToInt16(monthStr);
            }
        }
        /// <summary>
        /// Example: the prefix plus "3" leaves "3", so selectedWeek is 3. The last-week label gives
        /// 5. Any other non-numeric text throws FormatException.
        /// </summary>
        public string SelectedWeek
        {
            get
            {
                return selectedWeekStr;
            }
            set
            {
                selectedWeekStr = value;
                if (value == "最終週")
                {
                    selectedWeek = 5;
                }
                else
                {
                    string monthStr = selectedWeekStr.Replace("第", "");
                    selectedWeek = Convert.ToInt16(monthStr);
                }

            }
        }
        /// <summary>
        /// The label is compared with fixed literals, not with the days_jp array. A value that
        /// matches none of them leaves selectedDay at its previous value, which starts as
        /// DayOfWeek.Sunday.
        /// </summary>
        public string SelectedDay
        {
            get
            {
                return selectedDayStr;
            }
            set
            {
                selectedDayStr = value;
                if (value == "日曜日")
                {
                    selectedDay = DayOfWeek.Sunday;
                }
                else if (value == "月曜日")
                {
                    selectedDay = DayOfWeek.Monday;
                }
                else if (value == "火曜日")
                {
                    selectedDay = DayOfWeek.Tuesday;
                }
                else if (value == "水曜日")
                {
                    selectedDay = DayOfWeek.Wednesday;
                }
                else if (value == "木曜日")
                {
                    selectedDay = DayOfWeek.Thursday;
                }
                else if (value == "金曜日")
                {
                    selectedDay = DayOfWeek.Friday;
                }
                else if (value == "土曜日")
                {
                    selectedDay = DayOfWeek.Saturday;
                }
            }
        }

        /// <summary>
        /// When unset, the getter stores today if Year is the current year, otherwise 1 January of
        /// Year, so it never returns default(DateTime) and later reads stay stable. The setter
        /// re-raises the bound notifications when the chosen date lies outside Year, but it does
        /// not change Year.
        /// </summary>
        public DateTime StartDate
        {
            get
            {
                if (startDate == default(DateTime))
                {
                    if (year == DateTime.Today.Year)
                        startDate = DateTime.Today;
                    else
                        startDate = new DateTime(year, 1, 1);
                }
                return startDate;
            }
            set
            {
                SetProperty<DateTime>(ref startDate, value, "StartDate");
                if (value.Year != Year)
                {
                    OnPropertyChanged("DatetimeStart");
                    OnPropertyChanged("DatetimeEnd");
                }
            }
        }

        public string Description { get; set; }

        /// <summary>
        /// When unset, the getter returns DateTime.Now (time included) or 1 January of Year without
        /// storing it, so every read recomputes the value. The setter stores the value without
        /// raising an EndDate notification.
        /// </summary>
        public DateTime EndDate
        {
            get
            {
                if (endDate == default(DateTime))
                {
                    if (year == DateTime.Now.Year)
                        return DateTime.Now;
                    else
                        return new DateTime(year, 1, 1);
                }
                return endDate;
            }
            set
            {
                endDate = value;

                if (value.Year != Year)
                {
                    OnPropertyChanged("DatetimeStart");
                    OnPropertyChanged("DatetimeEnd");
                }
            }
        }

        /// <summary>
        /// Raised by Close so that the view can close itself. With no subscriber nothing happens.
        /// </summary>
        public event EventHandler<EventArgs> OnRequestCloseView;
        void Close()
        {
            if (OnRequestCloseView != null)
            {
                OnRequestCloseView(this, EventArgs.Empty);
            }
        }

        #region commands
        /// <summary>
        /// The command is created on first read; the parameter it receives is ignored.
        /// </summary>
        private ICommand addCommand;
        public ICommand AddCommand
        {
            get
            {
                if (addCommand == null)
                {
                    addCommand = new DelegateCommand((param) =>
                    {
                        OnAddNewHolidaySchedule();
                    });
                }

                return addCommand;
            }
        }
        #endregion

        #region List_HolidayType / SelectedHolidayType//休日種別
        /// <summary>
        /// Byte values of HolidayScheduleType, with Closed listed before Open.
        /// </summary>
        private ObservableCollection<byte> holidayTypes;
        public ObservableCollection<byte> HolidayTypes
        {
            get
            {
                if (holidayTypes == null)
                {
                    holidayTypes = new ObservableCollection<byte>();
                    holidayTypes.Add(Convert.ToByte(HolidayScheduleType.Closed));//1
                    holidayTypes.Add(Convert.ToByte(HolidayScheduleType.Open));//0
                }
                return holidayTypes;
            }
            set
            {
                holidayTypes = value;
            }
        }

        private Byte selectedHolidayType;
        /// <summary>
        /// Returns 0 in place of the 255 sentinel and stores it, so the sentinel is gone after the
        /// first read.
        /// </summary>
        public Byte SelectedHolidayType//休日種別
        {
            get
            {
                if (selectedHolidayType == 255)
                {
                    selectedHolidayType = 0;
                }
                return selectedHolidayType;
            }
            set
            {
                selectedHolidayType = value;
            }
        }
        #endregion

        #region typeOfDayVMs
        private ObservableCollection<Byte> typeOfDays;
        /// <summary>
        /// Byte values of TypeOfDay, listed in the order All, Weekday, Holiday.
        /// </summary>
        public ObservableCollection<Byte> TypeOfDayVMs
        {
            get
            {
                if (typeOfDays == null)
                {
                    typeOfDays = new ObservableCollection<Byte>();

                    typeOfDays.Add(Convert.ToByte(TypeOfDay.All));//0
                    typeOfDays.Add(Convert.ToByte(TypeOfDay.Weekday));//1
                    typeOfDays.Add(Convert.ToByte(TypeOfDay.Holiday));//2

                }
                return typeOfDays;
            }
        }

        private Byte selectedTypeOfDay;
        /// <summary>
        /// Uses the same 255-to-0 substitution on first read as SelectedHolidayType.
        /// </summary>
        public Byte SelectedTypeOfDay
        {
            get
            {
                if (selectedTypeOfDay == 255)
                {
                    selectedTypeOfDay = 0;
                }
                return selectedTypeOfDay;
            }
            set
            {
                selectedTypeOfDay = value;
            }
        }
        #endregion

        #region ListHolidayEffected/ SelectHolidayEffected
        private ObservableCollection<byte> holidayEffected;
        /// <summary>
        /// Byte values of HolidayEffectingYear offered to the view.
        /// </summary>
        public ObservableCollection<byte> HolidayEffected
        {
            get
            {
                if (holidayEffected == null)
                {
                    holidayEffected = new ObservableCollection<byte>();
                    holidayEffected.Add(Convert.ToByte(HolidayEffectingYear.Effecting));
                    holidayEffected.Add(Convert.ToByte(HolidayEffectingYear.NotEffecting));
                }
                return holidayEffected;
            }
            set
            {
                holidayEffected = value;
            }
        }

        private Byte selectedEffectYear;
        /// <summary>
        /// Uses the same 255-to-0 substitution. The IsCheckedFixed and IsCheckedRepeated setters
        /// also write the backing field directly.
        /// </summary>
        public Byte SelectedEffectYear
        {
            get
            {
                if (selectedEffectYear == 255)
                {
                    selectedEffectYear = 0;
                }
                return selectedEffectYear;
            }
            set
            {
                selectedEffectYear = value;
            }
        }
        #endregion

        private List<HolidaySchedule> holidaySchedules;
        /// <summary>
        /// Rebuilt on each CheckValidation call. It collects the dates of conflicting entries
        /// (StartDate for ranges, Date otherwise) that are listed in the duplicate error dialog.
        /// </summary>
        public List<DateTime> ListOfInvalidItemsDate { get; set; }
        /// <summary>
        /// Nothing is built unless validation passes. The shape is chosen by the first true flag in
        /// the order single, range, day-of-week. If none is true, nothing is built but the dialog
        /// still closes.
        /// </summary>
        private void OnAddNewHolidaySchedule()
        {
            if (!CheckValidation())
            {
                return;
            }

            if (action == "Add")
            {
                HolidaySchedule holidaySchedule = new HolidaySchedule();
                if (isCheckSingle)
                {
                    // The StartDate getter substitutes a placeholder when unset, so this test
                    // cannot fail through that getter.
                    if (StartDate != default(DateTime))
                    {
                        // The variable is declared as the base type and cast back with 'as'; the
                        // result is the same object.
                        SingleHolidaySchedule holidaydescription = new FixedDateSingleDayHolidaySchedule();
                        holidaydescription.Date = StartDate;
                        holidaydescription.Description = Description;
                        holidaydescription.HolidayScheduleType = SelectedHolidayType;
                        holidaydescription.EffectingYear = SelectedEffectYear;
                        // In add mode the program ID is the fixed value 255. The modify branches
                        // take it from the edited item's program instead.
                        holidaydescription.ProgramID = 255;

                        holidaySchedule = holidaydescription as FixedDateSingleDayHolidaySchedule;

                        //update front
                        holidaySchedulePopupVM.AddHolidaySchedule(holidaySchedulePopupVM.GetFromHolidaySchedules(holidaySchedule));
                    }
                }
                else if (isCheckDuration)
                {
                    DateRangeHolidaySchedule holidaydescription = new DateRangeHolidaySchedule();
                    holidaydescription.StartDate = StartDate;
                    holidaydescription.EndDate = EndDate;
                    // Date mirrors StartDate, so the range also carries a single reference date
                    // equal to its first day.
                    holidaydescription.Date = StartDate;
                    holidaydescription.Description = Description;
                    holidaydescription.HolidayScheduleType = SelectedHolidayType;
                    holidaydescription.EffectingYear = SelectedEffectYear;
                    holidaydescription.ProgramID = 255;

                    holidaySchedule = holidaydescription;

                    // In add mode only the range shape also writes into this program-level
                    // collection; the other shapes go through the popup alone.
                    holidaySchedulePopupVM.ScheduleVM.Father.Programs.ProgramSetting.HolidaySchedules.Add(holidaySchedule);//to save going back to main page

                    //update front
                    holidaySchedulePopupVM.AddHolidaySchedule(holidaySchedulePopupVM.GetFromHolidaySchedules(holidaySchedule));
                }
                else if (isCheckDayOfWeek)
                {
                    // The builder is given Year and the parsed weekday, week and month, and
                    // computes that year's concrete date.
                    BuildSingleHolidayScheduleBuilder builderSingleDay = new FixedDayOfWeekSingleDayHolidayBuilder(Year, selectedDay, selectedWeek, selectedMonth, Description);
                    // A zero means the week or month setter never ran. CheckValidation tests the
                    // labels, so this test guards the parsed ints as well.
                    if (selectedWeek == 0 || selectedMonth == 0)
                    {
                        CustomMessageBox.ShowDialogError(Resources.ErrorCodeInvalidRangeTime);
                        return;
                    }

                    // BuildHoliday must run before Schedule is read. The description, effect year,
                    // type and program are then set on the built schedule.
                    builderSingleDay.BuildHoliday();
                    holidaySchedule = builderSingleDay.Schedule;
                    holidaySchedule.Description = this.Description;
                    holidaySchedule.EffectingYear = this.SelectedEffectYear;
                    holidaySchedule.HolidayScheduleType = this.SelectedHolidayType;
                    holidaySchedule.ProgramID = 255;

                    //update front
                    holidaySchedulePopupVM.AddHolidaySchedule(holidaySchedulePopupVM.GetFromHolidaySchedules(holidaySchedule));
                }
            }
            else if (action == "Modify")
            {
                // Modify mode builds the same shapes as add mode. It takes the program from the
                // edited item and calls UpdateHolidaySchedule instead of AddHolidaySchedule.
                HolidaySchedule holidaySchedule = new HolidaySchedule();
                if (isCheckSingle)
                {
                    //update front
                    if (StartDate != default(DateTime))
                    {
                        SingleHolidaySchedule holidaydescription = new FixedDateSingleDayHolidaySchedule();
                        holidaydescription.Date = StartDate;
                        holidaydescription.Description = Description;
                        holidaydescription.HolidayScheduleType = SelectedHolidayType;
                        holidaydescription.EffectingYear = SelectedEffectYear;

                        holidaySchedule = holidaydescription as FixedDateSingleDayHolidaySchedule;

                        // SelectedProgram must be non-null here, otherwise reading ID on the next
                        // line throws NullReferenceException.
                        holidaySchedule.Program = editingHolidaySchedule.SelectedProgram;
                        holidaySchedule.ProgramID = editingHolidaySchedule.SelectedProgram.ID;

                        // The field is replaced by the converted view model, and that new object
                        // is what UpdateHolidaySchedule receives.
                        editingHolidaySchedule = holidaySchedulePopupVM.GetFromHolidaySchedules(holidaySchedule);
                        holidaySchedulePopupVM.UpdateHolidaySchedule(editingHolidaySchedule);
                    }
                }
                else if (isCheckDuration)
                {
                    // Same field mapping as the add-mode range, without the extra write to the
                    // program-level collection.
                    DateRangeHolidaySchedule holidaydescription = new DateRangeHolidaySchedule();
                    holidaydescription.Date = StartDate;
                    holidaydescription.StartDate = StartDate;
                    holidaydescription.EndDate = EndDate;
                    holidaydescription.Description = Description;
                    holidaydescription.HolidayScheduleType = SelectedHolidayType;
                    holidaydescription.EffectingYear = SelectedEffectYear;

                    holidaySchedule = holidaydescription;

                    holidaySchedule.Program = editingHolidaySchedule.SelectedProgram;
                    holidaySchedule.ProgramID = editingHolidaySchedule.SelectedProgram.ID;

                    editingHolidaySchedule = holidaySchedulePopupVM.GetFromHolidaySchedules(holidaySchedule);
                    holidaySchedulePopupVM.UpdateHolidaySchedule(editingHolidaySchedule);
                }
                else if (isCheckDayOfWeek)
                {
                    // The builder gets a null description; Description is assigned to the built
                    // schedule right after.
                    BuildSingleHolidayScheduleBuilder builderSingleDay = new FixedDayOfWeekSingleDayHolidayBuilder(Year, selectedDay, selectedWeek, selectedMonth, null);
                    builderSingleDay.BuildHoliday();
                    holidaySchedule = builderSingleDay.Schedule;
                    holidaySchedule.Description = this.Description;
                    // The backing fields are read directly, so the getters' 255-to-0 substitution
                    // does not apply on this path.
                    holidaySchedule.EffectingYear = this.selectedEffectYear;
                    holidaySchedule.HolidayScheduleType = this.selectedHolidayType;

                    holidaySchedule.Program = editingHolidaySchedule.SelectedProgram;
                    holidaySchedule.ProgramID = editingHolidaySchedule.SelectedProgram.ID;

                    //update front
                    editingHolidaySchedule = holidaySchedulePopupVM.GetFromHolidaySchedules(holidaySchedule);
                    holidaySchedulePopupVM.UpdateHolidaySchedule(editingHolidaySchedule);
                }
            }
            // Reached after any path that passed validation, including when a single-date
            // StartDate test or every shape flag is false.
            Close();
        }

        /// <summary>
        /// Returns false after showing one error dialog at the first failing check. The order is:
        /// description length, per-year entry limit, then the range and overlap checks for the
        /// active shape.
        /// </summary>
        private bool CheckValidation()
        {
            // Reset so that conflicts found in a previous attempt do not carry over.
            ListOfInvalidItemsDate = new List<DateTime>();
            //Check Description length
            ValidationResult errorDescriptionLength = StringValidation.ValidateStringLength(Description, 32);
            // Any non-default code fails the check. The message always uses INVALID_STRING_LENGTH
            // whatever the actual code was.
            if (errorDescriptionLength.Code != default(ErrorCode))
            {
                Infrastructure.MessageBox.CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.INVALID_STRING_LENGTH));
                return false;
            }
            // Copied into a separate list so that the repeated queries below run on a fixed
            // snapshot.
            List<HolidayScheduleSettingItemViewModel> allHolidaySchedules = new List<HolidayScheduleSettingItemViewModel>(holidaySchedulePopupVM.Allholidayschedules);
            string AllHolidaysyearvalid = "";
            // Counts entries per year from 2015 to 2050. A year with 40 or more entries is
            // reported if it equals Year, or for any year when repeated is checked. Example: Year
            // 2024, fixed, with 40 entries dated 2024 gives an error that lists 2024 followed by
            // LabelYear.
            for (int i = 2015; i <= 2050; i++)
            {

                var tmpcost = allHolidaySchedules.Where(p => p.Date.Year == i);// to check all
                if (tmpcost.Count() >= 40 && (IsCheckedRepeated || i == Year))
                    AllHolidaysyearvalid = AllHolidaysyearvalid + i.ToString() + Resources.LabelYear + Environment.NewLine;
            }
            if (AllHolidaysyearvalid != "")
            {
                // The empty argument fills the format placeholder with nothing, and the detail
                // text lists the offending years one per line.
                CustomMessageBox.ShowDialogErrorWithDetails(string.Format(Resources.ErrorCodeLimitationHolidayParams, ""), AllHolidaysyearvalid);
                return false;
            }


            if (isCheckSingle)
            {
                // The EndDate getter never returns default(DateTime), so the second clause always
                // compares its value: a stored range end, or the placeholder (now, or 1 January of
                // Year), which both fall inside Year.
                if ((StartDate.Year != Year || (EndDate.Year != Year && EndDate != default(DateTime))))
                {
                    CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.InvalidRangeTime));
                    return false;
                }
                // Repeated single date: the date is wrapped as a one-day range, converted once,
                // then projected to each year from 2015 to 2050 and compared with every existing
                // entry.
                if (IsCheckedRepeated)
                {
                    DateRangeHolidaySchedule daterangeholidayschedule = new DateRangeHolidaySchedule();

                    daterangeholidayschedule.StartDate = StartDate;
                    daterangeholidayschedule.EndDate = StartDate;
                    daterangeholidayschedule.Description = Description;
                    daterangeholidayschedule.HolidayScheduleType = SelectedHolidayType;
                    daterangeholidayschedule.EffectingYear = SelectedEffectYear;
                    daterangeholidayschedule.ProgramID = 255;

                    HolidayScheduleSettingItemViewModel tmp_=holidaySchedulePopupVM.GetFromHolidaySchedules(daterangeholidayschedule);
                    for (int year_ = 2015; year_ <= 2050; year_++)
                    {
                        // Years in which the day does not exist in that month are skipped.
                        // Example: 29 February is checked only in leap years such as 2016, 2020
                        // and 2048.
                        var day = System.DateTime.DaysInMonth(year_, StartDate.Month);
                        if (day >= StartDate.Day)
                        {
                            // The edited item is projected to the same year so that its ID is
                            // excluded from the matches. In add mode a fresh item built from the
                            // program list supplies the ID to skip.
                            HolidayScheduleSettingItemViewModel tmpold = editingHolidaySchedule != null ? new HolidayScheduleSettingItemViewModel(editingHolidaySchedule,year_, holidaySchedulePopupVM.ScheduleVM.ListPrograms) : new HolidayScheduleSettingItemViewModel(holidaySchedulePopupVM.ScheduleVM.ListPrograms);
                            HolidayScheduleSettingItemViewModel tmptmp_ = new HolidayScheduleSettingItemViewModel(tmp_, year_, holidaySchedulePopupVM.ScheduleVM.ListPrograms);
                            
                            // When the projected candidate spans a single day, these four clauses
                            // together match any entry whose range contains that day: one inside
                            // it, equal to it, or covering it.
                            var x=allHolidaySchedules.Where( p=>   (p.ID!=tmpold.ID) && ((( p.StartDate >= tmptmp_.StartDate) && (p.EndDate <= tmptmp_.EndDate))||
                                                                                    ((p.StartDate ==tmptmp_.StartDate) && (p.EndDate==tmptmp_.EndDate))  ||
                                                                                    ((p.StartDate <tmptmp_.StartDate) && (p.EndDate >=tmptmp_.EndDate))||
                                                                                    ((p.StartDate <=tmptmp_.StartDate) && (p.EndDate >tmptmp_.EndDate)))
                                );
                            if (x.Count() > 0)
                            {
                                foreach (var nameitem in x)
                                {
                                    // Range entries are reported by their first day and single
                                    // entries by their Date.
                                    if (nameitem.Type == "DateRangeHolidaySchedule")
                                        ListOfInvalidItemsDate.Add(nameitem.StartDate);
                                    else
                                        ListOfInvalidItemsDate.Add(nameitem.Date);
                                }
                            }
                        }
                    }
                    if (ListOfInvalidItemsDate.Count > 0)
                    {
                        // Conflict dates are sorted and formatted as yyyy/MM/dd, one per line, for
                        // the dialog's detail text.
                        string errorMessagedetail = string.Join(Environment.NewLine, ListOfInvalidItemsDate.OrderBy(p => p.Date).Select(p => p.Date.ToString("yyyy/MM/dd")).ToList());
                        Infrastructure.MessageBox.CustomMessageBox.ShowDialogErrorWithDetails(string.Format(Resources.ErrorCodeDuplicatedHolidayWithParams, ""), errorMessagedetail);
                        return false;
                    }

                }
                else
                {
                    // Fixed single date: only the popup's current HolidayScheduleSettings are
                    // checked, matching any entry whose StartDate–EndDate contains StartDate and
                    // leaving out the edited item by ID.
                    var x = holidaySchedulePopupVM.HolidayScheduleSettings.Where(p => (editingHolidaySchedule == null || p.ID != editingHolidaySchedule.ID) && (p.StartDate <= StartDate && p.EndDate >= StartDate));
                    if (x.Count() > 0)
                    {
                        foreach (var nameitem in x)
                        {
                            if (nameitem.Type == "DateRangeHolidaySchedule")
                                ListOfInvalidItemsDate.Add(nameitem.StartDate);
                            else
                                ListOfInvalidItemsDate.Add(nameitem.Date);
                        }
                    }

                    if (ListOfInvalidItemsDate.Count > 0)
                    {
                        string errorMessagedetail = string.Join(Environment.NewLine, ListOfInvalidItemsDate.OrderBy(p => p.Date).Select(p => p.Date.ToString("yyyy/MM/dd")).ToList());
                        Infrastructure.MessageBox.CustomMessageBox.ShowDialogErrorWithDetails(string.Format(Resources.ErrorCodeDuplicatedHolidayWithParams, ""), errorMessagedetail);
                        return false;
                    }

                }
            }
            else if (isCheckDuration)
            {
                // A strict comparison, so a range must span at least two distinct instants.
                // Example: both dates unset with Year not current gives 1 January for both, so the
                // range is rejected.
                if (StartDate >= EndDate)
                {
                    CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.InvalidRangeTime));
                    return false;
                }
                // Repeated range: each year from 2015 to 2050 is checked, and a year is skipped
                // when either endpoint's day does not exist in its month in that year.
                if (IsCheckedRepeated)
                {
                    DateRangeHolidaySchedule daterangeholidayschedule = new DateRangeHolidaySchedule();

                    daterangeholidayschedule.StartDate = StartDate;
                    daterangeholidayschedule.EndDate = EndDate;
                    daterangeholidayschedule.Description = Description;
                    daterangeholidayschedule.HolidayScheduleType = SelectedHolidayType;
                    daterangeholidayschedule.EffectingYear = SelectedEffectYear;
                    daterangeholidayschedule.ProgramID = 255;

                    HolidayScheduleSettingItemViewModel tmp_ = holidaySchedulePopupVM.GetFromHolidaySchedules(daterangeholidayschedule);
                    for (int year_ = 2015; year_ <= 2050; year_++)
                    {
                        var day = System.DateTime.DaysInMonth(year_, StartDate.Month);
                        if (day >= StartDate.Day)
                        {
                            var day_ = System.DateTime.DaysInMonth(year_, EndDate.Month);
                            if (day_ >= EndDate.Day)
                            {
                                HolidayScheduleSettingItemViewModel tmpold = editingHolidaySchedule != null ? new HolidayScheduleSettingItemViewModel(editingHolidaySchedule, year_, holidaySchedulePopupVM.ScheduleVM.ListPrograms) : new HolidayScheduleSettingItemViewModel(holidaySchedulePopupVM.ScheduleVM.ListPrograms);
                                HolidayScheduleSettingItemViewModel tmptmp_ = new HolidayScheduleSettingItemViewModel(tmp_, year_, holidaySchedulePopupVM.ScheduleVM.ListPrograms);
                                // The first clause is a plain interval intersection and already
                                // covers the other three. Example: candidate 5/1–5/5 against entry
                                // 5/4–5/10 gives 5/4 ≤ 5/5 and 5/10 ≥ 5/1, so it is a conflict.
                                var x = allHolidaySchedules.Where(p => (p.ID != tmpold.ID) && (((p.StartDate <= tmptmp_.EndDate) && (p.EndDate >= tmptmp_.StartDate)) ||
                                                                                        ((p.StartDate == tmptmp_.StartDate) && (p.EndDate == tmptmp_.EndDate)) ||
                                                                                        ((p.StartDate < tmptmp_.StartDate) && (p.EndDate >= tmptmp_.EndDate)) ||
                                                                                        ((p.StartDate <= tmptmp_.StartDate) && (p.EndDate > tmptmp_.EndDate)))
                                );
                                if (x.Count() > 0)
                                {
                                    foreach (var nameitem in x)
                                    {
                                        if (nameitem.Type == "DateRangeHolidaySchedule")
                                            ListOfInvalidItemsDate.Add(nameitem.StartDate);
                                        else
                                            ListOfInvalidItemsDate.Add(nameitem.Date);
                                    }
                                }
                            }
                        }
                    }
                    if (ListOfInvalidItemsDate.Count > 0)
                    {
                        string errorMessagedetail = string.Join(Environment.NewLine, ListOfInvalidItemsDate.OrderBy(p => p.Date).Select(p => p.Date.ToString("yyyy/MM/dd")).ToList());
                        Infrastructure.MessageBox.CustomMessageBox.ShowDialogErrorWithDetails(string.Format(Resources.ErrorCodeDuplicatedHolidayWithParams, ""), errorMessagedetail);
                        return false;
                    }
                }
                else
                {
                    // Fixed range: the candidate is projected to Year only and compared with the
                    // popup's current HolidayScheduleSettings.
                    DateRangeHolidaySchedule daterangeholidayschedule = new DateRangeHolidaySchedule();

                    daterangeholidayschedule.StartDate = StartDate;
                    daterangeholidayschedule.EndDate = EndDate;
                    daterangeholidayschedule.Description = Description;
                    daterangeholidayschedule.HolidayScheduleType = SelectedHolidayType;
                    daterangeholidayschedule.EffectingYear = SelectedEffectYear;
                    daterangeholidayschedule.ProgramID = 255;

                    HolidayScheduleSettingItemViewModel tmp_ = holidaySchedulePopupVM.GetFromHolidaySchedules(daterangeholidayschedule);
                    // The edited item is projected to Year so that its ID can be excluded, as in
                    // the repeated checks.
                    HolidayScheduleSettingItemViewModel tmpold = editingHolidaySchedule != null ? new HolidayScheduleSettingItemViewModel(editingHolidaySchedule, Year, holidaySchedulePopupVM.ScheduleVM.ListPrograms) : new HolidayScheduleSettingItemViewModel(holidaySchedulePopupVM.ScheduleVM.ListPrograms);
                    HolidayScheduleSettingItemViewModel tmptmp_ = new HolidayScheduleSettingItemViewModel(tmp_, Year, holidaySchedulePopupVM.ScheduleVM.ListPrograms);


                    var x = holidaySchedulePopupVM.HolidayScheduleSettings.Where(p =>(p.ID != tmpold.ID) && ( ((p.StartDate <= tmptmp_.EndDate) && (p.EndDate >= tmptmp_.StartDate)) ||
                                                                        ((p.StartDate == tmptmp_.StartDate) && (p.EndDate == tmptmp_.EndDate)) ||
                                                                        ((p.StartDate < tmptmp_.StartDate) && (p.EndDate >= tmptmp_.EndDate)) ||
                                                                        ((p.StartDate <= tmptmp_.StartDate) && (p.EndDate > tmptmp_.EndDate)))
                    );
                    if (x.Count() > 0)
                    {
                        foreach (var nameitem in x)
                        {
                            if (nameitem.Type == "DateRangeHolidaySchedule")
                                ListOfInvalidItemsDate.Add(nameitem.StartDate);
                            else
                                ListOfInvalidItemsDate.Add(nameitem.Date);
                        }
                    }
                    if (ListOfInvalidItemsDate.Count > 0)
                    {
                        string errorMessagedetail = string.Join(Environment.NewLine, ListOfInvalidItemsDate.OrderBy(p => p.Date).Select(p => p.Date.ToString("yyyy/MM/dd")).ToList());
                        Infrastructure.MessageBox.CustomMessageBox.ShowDialogErrorWithDetails(string.Format(Resources.ErrorCodeDuplicatedHolidayWithParams, ""), errorMessagedetail);
                        return false;
                    }

                }
            }
            else if (isCheckDayOfWeek)
            {
                // All three labels must be chosen before any builder runs, because the parsed ints
                // stay at 0 until their setters do.
                if (string.IsNullOrEmpty(SelectedDay) || string.IsNullOrEmpty(SelectedMonth)
                    || string.IsNullOrEmpty(SelectedWeek))
                {
                    CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.InvalidRangeTime));
                    return false;
                }
                //Check that the holiday day has been existed
                if (IsCheckedRepeated)
                {
                    // The loop variable shadows the year field inside the loop. Each pass builds
                    // that year's concrete date, so the same nth-weekday rule lands on different
                    // dates in different years.
                    for (int year = 2015; year <= 2050; year++)
                    {
                        BuildSingleHolidayScheduleBuilder builderSingleDay = new FixedDayOfWeekSingleDayHolidayBuilder(year, selectedDay, selectedWeek, selectedMonth, Description);
                        builderSingleDay.BuildHoliday();

                        DateRangeHolidaySchedule daterangeholidayschedule_ = new DateRangeHolidaySchedule();

                        // The built date becomes both ends of a one-day range, so the overlap test
                        // below matches entries containing that day.
                        daterangeholidayschedule_.StartDate = ((FixedDayOfWeekSingleDayHoliday)builderSingleDay.Schedule).Date;
                        daterangeholidayschedule_.EndDate = ((FixedDayOfWeekSingleDayHoliday)builderSingleDay.Schedule).Date;
                        daterangeholidayschedule_.Description = Description;
                        daterangeholidayschedule_.HolidayScheduleType = SelectedHolidayType;
                        daterangeholidayschedule_.EffectingYear = SelectedEffectYear;
                        daterangeholidayschedule_.ProgramID = 255;

                        HolidayScheduleSettingItemViewModel tmp_ = holidaySchedulePopupVM.GetFromHolidaySchedules(daterangeholidayschedule_);

                        var day = System.DateTime.DaysInMonth(year, StartDate.Month);
                        if (day >= StartDate.Day)
                        {
                            HolidayScheduleSettingItemViewModel tmpold = editingHolidaySchedule != null ? new HolidayScheduleSettingItemViewModel(editingHolidaySchedule, year, holidaySchedulePopupVM.ScheduleVM.ListPrograms) : new HolidayScheduleSettingItemViewModel(holidaySchedulePopupVM.ScheduleVM.ListPrograms);
                            HolidayScheduleSettingItemViewModel tmptmp_ = new HolidayScheduleSettingItemViewModel(tmp_, year, holidaySchedulePopupVM.ScheduleVM.ListPrograms);

                            // Same four-clause containment test as the repeated single date.
                            var x = allHolidaySchedules.Where(p => (p.ID != tmpold.ID) && (((p.StartDate >= tmptmp_.StartDate) && (p.EndDate <= tmptmp_.EndDate)) ||
                                                                                    ((p.StartDate == tmptmp_.StartDate) && (p.EndDate == tmptmp_.EndDate)) ||
                                                                                    ((p.StartDate < tmptmp_.StartDate) && (p.EndDate >= tmptmp_.EndDate)) ||
                                                                                    ((p.StartDate <= tmptmp_.StartDate) && (p.EndDate > tmptmp_.EndDate)))
                                );
                            if (x.Count() > 0)
                            {
                                foreach (var nameitem in x)
                                {
                                    if (nameitem.Type == "DateRangeHolidaySchedule")
                                        ListOfInvalidItemsDate.Add(nameitem.StartDate);
                                    else
                                        ListOfInvalidItemsDate.Add(nameitem.Date);
                                }
                            }
                        }
                    }

                    if (ListOfInvalidItemsDate.Count > 0)
                    {
                        string errorMessagedetail = string.Join(Environment.NewLine, ListOfInvalidItemsDate.OrderBy(p => p.Date).Select(p => p.Date.ToString("yyyy/MM/dd")).ToList());
                        Infrastructure.MessageBox.CustomMessageBox.ShowDialogErrorWithDetails(string.Format(Resources.ErrorCodeDuplicatedHolidayWithParams, ""), errorMessagedetail);
                        return false;
                    }
                }
                else
                {
                    // Fixed day-of-week: the date is built for Year only. Any entry in
                    // HolidayScheduleSettings whose range contains it conflicts, the edited item
                    // excluded by ID.
                    BuildSingleHolidayScheduleBuilder builderSingleDay = new FixedDayOfWeekSingleDayHolidayBuilder(Year, selectedDay, selectedWeek, selectedMonth, Description);
                    builderSingleDay.BuildHoliday();

                    var x = holidaySchedulePopupVM.HolidayScheduleSettings.Where(p => (editingHolidaySchedule == null || p.ID != editingHolidaySchedule.ID) && (p.StartDate <= (builderSingleDay.Schedule as FixedDayOfWeekSingleDayHoliday).Date && p.EndDate >= (builderSingleDay.Schedule as FixedDayOfWeekSingleDayHoliday).Date));
                    if (x.Count() > 0)
                    {
                        foreach (var nameitem in x)
                        {
                            if (nameitem.Type == "DateRangeHolidaySchedule")
                                ListOfInvalidItemsDate.Add(nameitem.StartDate);
                            else
                                ListOfInvalidItemsDate.Add(nameitem.Date);
                        }
                    }
                    if (ListOfInvalidItemsDate.Count > 0)
                    {
                        string errorMessagedetail = string.Join(Environment.NewLine, ListOfInvalidItemsDate.OrderBy(p => p.Date).Select(p => p.Date.ToString("yyyy/MM/dd")).ToList());
                        Infrastructure.MessageBox.CustomMessageBox.ShowDialogErrorWithDetails(string.Format(Resources.ErrorCodeDuplicatedHolidayWithParams, ""), errorMessagedetail);
                        return false;
                    }
                }
            }
            // Reached when every check for the active shape passed, or when no shape flag is set.
            return true;
        }


        #region IsCheckedFixed

        /// <summary>
        /// True writes effect year 0 and false writes 1. IsCheckedRepeated writes the same field,
        /// so whichever setter runs last decides the value. No change notification is raised.
        /// </summary>
        private bool isCheckedFixed;
        public bool IsCheckedFixed
        {
            get
            {
                return this.isCheckedFixed;
            }
            set
            {
                this.isCheckedFixed = value;
                if (isCheckedFixed == true)
                {
                    selectedEffectYear = 0;
                }
                else
                {
                    selectedEffectYear = 1;
                }
            }
        }

        #endregion

        #region IsCheckedRepeated

        /// <summary>
        /// Mirror of IsCheckedFixed: true writes 1, false writes 0. CheckValidation reads this flag
        /// directly to choose the every-year checks.
        /// </summary>
        private bool isCheckedRepeated;
        public bool IsCheckedRepeated
        {
            get
            {
                return this.isCheckedRepeated;
            }
            set
            {
                this.isCheckedRepeated = value;
                if (isCheckedRepeated == true)
                {
                    selectedEffectYear = 1;
                }
                else
                {
                    selectedEffectYear = 0;
                }
            }
        }

        #endregion

        #region IsCheckedSingle

        /// <summary>
        /// Shape flags are tested in the order single, range, day-of-week, so when more than one is
        /// true the first wins. Their setters do not clear the other flags.
        /// </summary>
        private bool isCheckSingle;
        public bool IsCheckSingle
        {
            get
            {
                return this.isCheckSingle;
            }
            set
            {
                this.isCheckSingle = value;
            }
        }

        #endregion

        #region IsCheckedDuration

        private bool isCheckDuration;
        public bool IsCheckDuration
        {
            get
            {
                return this.isCheckDuration;
            }
            set
            {
                this.isCheckDuration = value;
            }
        }

        #endregion

        #region IsCheckDayOfwWeek

        /// <summary>
        /// Only this shape flag raises PropertyChanged when it is set.
        /// </summary>
        private bool isCheckDayOfWeek;
        public bool IsCheckDayOfWeek
        {
            get
            {
                return this.isCheckDayOfWeek;
            }
            set
            {
                this.isCheckDayOfWeek = value;
                OnPropertyChanged("IsCheckDayOfWeek");
            }
        }

        #endregion

        #region IsCheckSpringEquinox

        /// <summary>
        /// A plain stored flag; its setter raises no change notification.
        /// </summary>
        private bool isCheckSpringEquinox;
        //春分の日
        public bool IsCheckSpringEquinox
        {
            get
            {
                return this.isCheckSpringEquinox;
            }
            set
            {
                this.isCheckSpringEquinox = value;
            }
        }

        #endregion

        #region IsCheckAutumnEquinox

        /// <summary>
        /// A plain stored flag, like IsCheckSpringEquinox.
        /// </summary>
        private bool isCheckAutumnEquinox;
        //秋分の日
        public bool IsCheckAutumnEquinox
        {
            get
            {
                return this.isCheckAutumnEquinox;
            }
            set
            {
                this.isCheckAutumnEquinox = value;
            }
        }

        #endregion

        #region IsCheckSubstitute

        private bool isCheckSubstitue;
        public bool IsCheckSubstitue
        {
            get
            {
                return this.isCheckSubstitue;
            }
            set
            {
                this.isCheckSubstitue = value;
            }
        }

        #endregion

        #region IsCheckSandwich

        private bool isCheckSandwich;
        public bool IsCheckSandwich
        {
            get
            {
                return this.isCheckSandwich;
            }
            set
            {
                this.isCheckSandwich = value;
            }
        }

        #endregion

        #region SubstitueDate

        /// <summary>
        /// When unset, the getter stores DateTime.Now on the first read, so later reads return that
        /// same instant.
        /// </summary>
        private DateTime substitueDate;
        public DateTime SubstitueDate
        {
            get
            {
                if (substitueDate == default(DateTime))
                {
                    substitueDate = DateTime.Now;
                }
                return substitueDate;
            }
            set
            {
                this.substitueDate = value;
            }
        }
        #endregion
        #region IsEnableHolidayTypeSelection

        /// <summary>
        /// The constructors set the field to true directly; the setter raises a notification so the
        /// view can enable or disable the selection.
        /// </summary>
        private bool isEnableHolidayTypeSelection;
        public bool IsEnableHolidayTypeSelection
        {
            get { return isEnableHolidayTypeSelection; }
            set
            {
                isEnableHolidayTypeSelection = value;
                OnPropertyChanged("IsEnableHolidayTypeSelection");
            }
        }

        #endregion
    }
}
