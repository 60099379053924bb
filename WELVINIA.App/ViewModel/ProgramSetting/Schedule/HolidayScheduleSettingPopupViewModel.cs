/*
 * Backs a holiday schedule editing popup. It keeps every holiday item taken from the parent
 * ScheduleViewModel in Allholidayschedules, and shows only the items of the chosen Year through
 * HolidayScheduleSettings. The add and modify commands open a modal HolidayScheduleAddView, and
 * the delete command asks for confirmation. After changing Allholidayschedules, these paths
 * convert the whole list to HolidaySchedule entities and hand it back through
 * ScheduleVM.SetHolidaySchedule. Items with a nonzero SelectedEffectYear are expanded into one
 * copy per year from 2015 to 2050, skipping years whose month lacks the needed day. Year
 * navigation re-filters the visible list and updates the Next/Previous enable flags, and program
 * changes on an item are written back through the UpdateSelectedProgram event.
 */
using WELVINIA.App.View.ProgramSetting.Schedule;
using WELVINIA.Controls.WELVINIASchedule.Control;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Schedule;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Behavior;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.MVVM.Interactivity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;


namespace WELVINIA.App.ViewModel.ProgramSetting.Schedule
{
   public class HolidayScheduleSettingPopupViewModel : WorkspaceViewModel
   {
      #region Properties

      /// <summary>
      /// Parent view model that owns the stored holiday list; edits made here are pushed back to
      /// it, so it must be set before any item's program-change handler fires.
      /// </summary>
      public ScheduleViewModel ScheduleVM;
      private DateTimeUtil datetimeutil = new DateTimeUtil();

      public InteractionRequest<INotification> Notification { get; set; }

      /// <summary>
      /// Every holiday item over all years; the visible HolidayScheduleSettings is a filtered
      /// collection built from it, so edits go here and the visible list is then rebuilt.
      /// </summary>
      private ObservableCollection<HolidayScheduleSettingItemViewModel> allholidayschedules;
      private bool isEnableNext;
      private bool isEnablePrevious;
      private ICommand commandShowAddHoliday;
      /// <summary>
      /// Shared by the add and modify dialogs; the close handler closes whichever of them was
      /// created last.
      /// </summary>
      private HolidayScheduleAddView holidayScheduleAddView;
      private ICommand commandModifyHoliday;
      private ICommand commandDeleteHoliday;
      private ICommand nextcommand;
      private ICommand previouscommand;
      private ICommand currentYearCommand;
      private IList selectedItems;
      private SortableObservableCollection<HolidayScheduleSettingItemViewModel> holidayScheduleSettings;
      /// <summary>
      /// Initialized through the field, so the Year setter and its filtering do not run at
      /// construction.
      /// </summary>
      private int year = DateTime.Today.Year;
      private string resultMessage;
      private HolidayScheduleSettingItemViewModel selectedHolidaySchedule;

      /// <summary>
      /// Returns the enabled delete icon only while an item is selected; the
      /// SelectedHolidaySchedule setter raises the change notification for this property.
      /// </summary>
      public override string Icon
      {
         get
         {
            if (SelectedHolidaySchedule != null)
            {
               return @"/WELVINIA.App;component/Images/parts/icon_delete.png";
            }
            else
            {
               return @"/WELVINIA.App;component/Images/parts/icon_delete_disable.png";
            }
         }
      }
      /// <summary>
      /// Builds a new dictionary on every read, keyed 2015 through 2050 inclusive because the loop
      /// stops before 2051; for example, key 2020 maps to "2020 " followed by the localized
      /// LabelYear text.
      /// </summary>
      public Dictionary<int, string> Years
      {
         get
         {
            Dictionary<int, string> years = new Dictionary<int, string>();
            for (int i = 2015; i < 2051; i++)
            {
               years.Add(i, i + " " + Resources.LabelYear);
            }
            return years;
         }
      }

      public int Year
      {
         get { return year; }
         // Filtering here is delegated to ScheduleVM.GetHolidaySchedulesByYear, unlike the local
         // Date/StartDate filter used elsewhere; Previous is disabled only at exactly 2015 and
         // Next only at exactly 2050, so a year outside that range leaves both enabled.
         set
         {
            SetProperty(ref year, value, nameof(Year));
            HolidayScheduleSettings = ScheduleVM.GetHolidaySchedulesByYear(Allholidayschedules, value);
            IsEnablePrevious = (year != 2015 ? true : false);
            IsEnableNext = (year != 2050 ? true : false);
         }
      }

      public ObservableCollection<HolidayScheduleSettingItemViewModel> Allholidayschedules
      {
         get { return allholidayschedules; }
         set
         {
            // Where is called directly on value, so the collection must not be null. Items whose
            // program is set and whose ID is not 255 get the program-change handler, and each
            // assignment subscribes them once more, even when the same collection is assigned
            // again.
            var itemNews = value.Where(h => h.SelectedProgram != null && h.SelectedProgram.ID != 255);
            foreach (var item in itemNews)
            {
               item.UpdateSelectedProgram += selectedHolidaySchedule_UpdateSelectedProgram;
            }

            SetProperty(ref allholidayschedules, value, nameof(Allholidayschedules));
            // An item is visible when either its Date or its StartDate falls in the shown year;
            // with Year 2020, an item dated 5 May 2020 is kept, while one whose Date and StartDate
            // are both in 2019 is dropped.
            HolidayScheduleSettings = new SortableObservableCollection<HolidayScheduleSettingItemViewModel>(Allholidayschedules.Where(p => p.Date.Year == Year || p.StartDate.Year == Year).ToList());
         }
      }
      public bool IsEnableNext
      {
         get { return isEnableNext; }
         set
         {
            SetProperty(ref isEnableNext, value, nameof(IsEnableNext));
         }
      }
      public bool IsEnablePrevious
      {
         get { return isEnablePrevious; }
         set
         {
            SetProperty(ref isEnablePrevious, value, nameof(IsEnablePrevious));
         }
      }
      #endregion

      #region Constructor
      /// <summary>
      /// Initializes a new instance of the HolidayScheduleSettingPopupViewModel class.
      /// </summary>
      public HolidayScheduleSettingPopupViewModel(ScheduleViewModel schedulevm)
      {
         Notification = new InteractionRequest<INotification>();
         InteractionResultMessage = "";
         // ScheduleVM is assigned before Allholidayschedules because the handlers attached by that
         // setter call back into ScheduleVM; the flags below are set directly since the Year
         // setter has not run.
         ScheduleVM = schedulevm;
         Allholidayschedules = schedulevm.HolidayScheduleSettings;
         IsEnableNext = (Year == 2050 ? false : true);
         IsEnablePrevious = (Year == 2015 ? false : true);
      }
      #endregion

      #region Functions
      /// <summary>
      /// get from holidayschedule
      /// </summary>
      /// <param name="holidayschedule">holidayschedule entity</param>
      public HolidayScheduleSettingItemViewModel GetFromHolidaySchedules(HolidaySchedule holidayschedule)
      {
         // Without a parent this returns null; otherwise converting the entity to an item view
         // model is left entirely to ScheduleVM.
         if (ScheduleVM == null)
         {
            return null;
         }
         return ScheduleVM.GetFromHolidaySchedule(holidayschedule);
      }
      public ICommand CommandShowAddHoliday
      {
         get
         {
            if (commandShowAddHoliday == null)
            {
               // Created once on first read and cached; there is no can-execute check, so adding
               // is always offered.
               commandShowAddHoliday = new DelegateCommand((param) => OnShowAddHoliday());
            }
            return commandShowAddHoliday;
         }
      }
      private void OnShowAddHoliday()
      {
         holidayScheduleAddView = new HolidayScheduleAddView();
         // The add view model receives this popup view model and the year currently shown.
         HolidayScheduleAddViewModel settingHolidayAddVM = new HolidayScheduleAddViewModel(this, year);
         settingHolidayAddVM.OnRequestCloseView += settingHolidayAddVM_OnRequestCloseView;
         holidayScheduleAddView.DataContext = settingHolidayAddVM;
         // ShowDialog blocks until the dialog closes, by the user or through OnRequestCloseView,
         // and only then does the sync below run.
         holidayScheduleAddView.ShowDialog();

         // AddHolidaySchedule never calls SetHolidaySchedule itself; this step converts every item
         // in Allholidayschedules and replaces the parent's holiday schedules with the result,
         // whether or not anything changed.
         List<HolidaySchedule> listholidayschedules = HolidayScheduleSettingItemViewModel.GetFromHolidayScheduleSettingItems(Allholidayschedules.ToList());
         ScheduleVM.SetHolidaySchedule(listholidayschedules);
      }

      /// <summary>
      /// Closes the dialog held in holidayScheduleAddView, which is the one most recently opened by
      /// the add or modify command.
      /// </summary>
      private void settingHolidayAddVM_OnRequestCloseView(object sender, EventArgs e)
      {
         if (holidayScheduleAddView != null)
         {
            holidayScheduleAddView.Close();
         }
      }
      public ICommand CommandModifyHoliday
      {
         get
         {
            if (commandModifyHoliday == null)
            {
               // Executable only while an item is selected, as decided by CanDoAction.
               commandModifyHoliday = new DelegateCommand((param) => OnShowModifyHoliday(), (param) => CanDoAction());
            }
            return commandModifyHoliday;
         }
      }

      private void OnShowModifyHoliday()
      {
         holidayScheduleAddView = new HolidayScheduleAddView();
         HolidayScheduleAddViewModel settingHolidayAddVM = new HolidayScheduleAddViewModel(this, SelectedHolidaySchedule);
         // Editing starts from the selected item, and the holiday type cannot be switched while
         // modifying.
         settingHolidayAddVM.IsEnableHolidayTypeSelection = false;
         settingHolidayAddVM.OnRequestCloseView += settingHolidayAddVM_OnRequestCloseView;
         holidayScheduleAddView.DataContext = settingHolidayAddVM;
         holidayScheduleAddView.ShowDialog();

         // The parent is pointed at this same collection instance before the entity list is
         // rebuilt and pushed to it.
         ScheduleVM.HolidayScheduleSettings = Allholidayschedules;

         List<HolidaySchedule> listholidayschedules = HolidayScheduleSettingItemViewModel.GetFromHolidayScheduleSettingItems(Allholidayschedules.ToList());
         ScheduleVM.SetHolidaySchedule(listholidayschedules);
      }

      public ICommand CommandDeleteHoliday
      {
         get
         {
            if (commandDeleteHoliday == null)
            {
               commandDeleteHoliday = new DelegateCommand((param) => OnDeleteHolidaySchedule(), (param) => CanDoAction());
            }
            return commandDeleteHoliday;
         }
      }

      private void OnDeleteHolidaySchedule()
      {
         try
         { 
            // Nothing happens unless the user answers Yes; any exception thrown during removal is
            // caught and reported with a generic failure message, and removals already done stay
            // done.
            if (CustomMessageBox.ShowDialogConfirm(Resources.ConfirmDeleteHolidaySchedule, WELVINIAMessageBoxButton.YesNo) == WELVINIAMessageBoxResult.Yes)
            {
               HolidayScheduleSettingItemViewModel selecteditem = SelectedHolidaySchedule;
               // A zero SelectedEffectYear marks a one-off item, so only that instance is removed;
               // otherwise the matching copy in each year from 2015 to 2050 is found by date and
               // removed.
               if (selecteditem.SelectedEffectYear == 0)
               {
                  Allholidayschedules.Remove(selecteditem);
                  ScheduleVM.HolidayScheduleSettings = Allholidayschedules;

                  List<HolidaySchedule> listholidayschedules = HolidayScheduleSettingItemViewModel.GetFromHolidayScheduleSettingItems(Allholidayschedules.ToList());
                  ScheduleVM.SetHolidaySchedule(listholidayschedules);
               }
               else
               {
                  // DaysInMonth guards skip years that lack the day; for a 29 February holiday,
                  // 2015 has 28 days in February and is skipped, while 2016 has 29 and is
                  // processed. Range items need both their start and end day to exist.
                  for (int i = 2015; i <= 2050; i++)
                  {
                     if (selecteditem.Type == "DateRangeHolidaySchedule")
                     {
                        if (DateTime.DaysInMonth(i, selecteditem.StartDate.Month) >= selecteditem.StartDate.Day)
                        {
                           if (DateTime.DaysInMonth(i,selecteditem.EndDate.Month)>=selecteditem.EndDate.Day)
                           {
                              HolidayScheduleSettingItemViewModel item = new HolidayScheduleSettingItemViewModel(selecteditem,i,ScheduleVM.ListPrograms);
                              DeleteRepeatedHolidaySchedule(item);
                           }
                        }

                     }
                     else if (selecteditem.Type == "FixedDayOfWeekSingleDayHoliday")
                     {
                        // A fixed weekday-in-month holiday lands on a different date each year, so
                        // its date for year i is rebuilt from Day, Week and Month before the
                        // stored copy can be matched by date.
                        BuildSingleHolidayScheduleBuilder builder = new FixedDayOfWeekSingleDayHolidayBuilder(i,selecteditem.Day,selecteditem.Week,selecteditem.Month,selecteditem.Description);
                        builder.BuildHoliday();
                        var buildholiday = builder.Schedule;
                        buildholiday.Description = selecteditem.Description;
                        buildholiday.EffectingYear = selecteditem.SelectedEffectYear;
                        buildholiday.HolidayScheduleType = selecteditem.SelectedType;
                        buildholiday.ProgramID = 255;

                        HolidayScheduleSettingItemViewModel item1 = GetFromHolidaySchedules(buildholiday);
                        // The day-exists check here reads the selected item's Date, not the date
                        // rebuilt for year i.
                        if (DateTime.DaysInMonth(i,selecteditem.Date.Month)>=selecteditem.Date.Day)
                        {
                           HolidayScheduleSettingItemViewModel item = new HolidayScheduleSettingItemViewModel(item1, i, ScheduleVM.ListPrograms);
                           DeleteRepeatedHolidaySchedule(item);
                        }
                     }
                     else
                     {
                        if (DateTime.DaysInMonth(i,selecteditem.Date.Month)>= selecteditem.Date.Day)
                        {
                           HolidayScheduleSettingItemViewModel item = new HolidayScheduleSettingItemViewModel(selecteditem, i, ScheduleVM.ListPrograms);
                           DeleteRepeatedHolidaySchedule(item);
                        }
                     }
                  }
               }
               // The removals above work only on Allholidayschedules and do not re-filter the
               // visible list, so the selected item is taken out of it here.
               HolidayScheduleSettings.Remove(selecteditem);
            }
         }
         catch (Exception)
         {
            CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
         }
      }

      /// <summary>
      /// Walks a snapshot copy so that removing from Allholidayschedules does not shift the indexes
      /// being iterated. Every item whose Date equals the given Date exactly, time included, is
      /// removed, and then the full list is converted and pushed to ScheduleVM; a repeating delete
      /// therefore syncs once per processed year.
      /// </summary>
      private void DeleteRepeatedHolidaySchedule(HolidayScheduleSettingItemViewModel item)
      {
         ObservableCollection<HolidayScheduleSettingItemViewModel> listholidays = new ObservableCollection<HolidayScheduleSettingItemViewModel>(Allholidayschedules); 
         for (int i = 0; i < listholidays.Count; i++)
         {
            if (listholidays[i].Date == item.Date)
            {
               Allholidayschedules.Remove(listholidays[i]);
            }
         }
         ScheduleVM.HolidayScheduleSettings = Allholidayschedules;

         List<HolidaySchedule> listholidayschedules = HolidayScheduleSettingItemViewModel.GetFromHolidayScheduleSettingItems(Allholidayschedules.ToList());
         ScheduleVM.SetHolidaySchedule(listholidayschedules);
      }

      public ICommand NextCommand
      {
         get
         {
            if (nextcommand == null)
            {
               nextcommand = new DelegateCommand((param) => OnNextCommand());
            }
            return nextcommand;
         }
      }

      /// <summary>
      /// The Year setter already filters through ScheduleVM and sets both flags; the lines after it
      /// set the flags again and replace that result with the local Date/StartDate filter. The
      /// command has no can-execute check, and the 2050 limit is reflected only in IsEnableNext.
      /// </summary>
      private void OnNextCommand()
      {
         Year = Year + 1;
         IsEnablePrevious = true;
         IsEnableNext = (Year == 2050 ? false : true);        
         HolidayScheduleSettings = new SortableObservableCollection<HolidayScheduleSettingItemViewModel>(Allholidayschedules.Where(p => p.Date.Year == Year || p.StartDate.Year == Year).ToList());
         
      }
      public ICommand PreviousCommand
      {
         get
         {
            if (previouscommand == null)
            {
               previouscommand = new DelegateCommand((param) => OnPreviousCommand());
            }
            return previouscommand;
         }
      }

      /// <summary>
      /// Mirrors the next command: the setter runs first, then the flags are recomputed and the
      /// visible list is rebuilt locally; the 2015 limit is reflected only in IsEnablePrevious.
      /// </summary>
      private void OnPreviousCommand()
      {
         Year = Year - 1;
         IsEnablePrevious = (Year <= 2015 ? false : true);
         IsEnableNext = true;
         HolidayScheduleSettings = new SortableObservableCollection<HolidayScheduleSettingItemViewModel>(Allholidayschedules.Where(p => p.Date.Year == Year || p.StartDate.Year == Year).ToList());
      }

      public ICommand CurrentYearCommand
      {
         get
         {
            if (currentYearCommand == null)
            {
               currentYearCommand = new DelegateCommand((param) => OnCurrentYearCommand());
            }
            return currentYearCommand;
         }
      }
      /// <summary>
      /// Goes through the Year setter only, so the visible list comes from
      /// ScheduleVM.GetHolidaySchedulesByYear without the local re-filter that the next and
      /// previous commands add.
      /// </summary>
      public void OnCurrentYearCommand()
      {
         Year = DateTime.Today.Year;
      }
      /// <summary>
      /// Plain storage with no change notification.
      /// </summary>
      public IList SelectedItems
      {
         get { return selectedItems; }
         set { selectedItems = value; }
      }
      public SortableObservableCollection<HolidayScheduleSettingItemViewModel> HolidayScheduleSettings
      {
         get
         {
            // Creates an empty collection on first read and calls Sort keyed on StartDate on every
            // read, so each binding refresh or loop over this property sorts it again.
            if (holidayScheduleSettings == null)
            { holidayScheduleSettings = new SortableObservableCollection<HolidayScheduleSettingItemViewModel>(); }
            holidayScheduleSettings.Sort(p => p.StartDate);
            return holidayScheduleSettings;
         }
         set { SetProperty(ref holidayScheduleSettings, value, nameof(HolidayScheduleSettings)); }
      }
      public string InteractionResultMessage
      {
         get
         {
            return resultMessage;
         }
         // Raises a change notification on every assignment, even when the value is unchanged.
         set
         {
            resultMessage = value;
            OnPropertyChanged(() => InteractionResultMessage);
         }
      }
      public HolidayScheduleSettingItemViewModel SelectedHolidaySchedule
      {
         get { return selectedHolidaySchedule; }
         // Only Icon is notified, not this property. Each time an item becomes selected it is
         // subscribed to the program-change handler again, on top of any subscription made by the
         // Allholidayschedules setter.
         set
         {
            selectedHolidaySchedule = value;
            OnPropertyChanged(() => Icon);
            if (selectedHolidaySchedule != null)
            {
               selectedHolidaySchedule.UpdateSelectedProgram += selectedHolidaySchedule_UpdateSelectedProgram;
            }
         }
      }
      /// <summary>
      /// Converts the whole list to entities and applies the new program obj to the entity matching
      /// the current selection: first a DateRangeHolidaySchedule with the same StartDate and
      /// EndDate, otherwise the first non-range schedule with the same Date. The match follows the
      /// selection, not the item that raised the event, and the list is pushed to ScheduleVM even
      /// when nothing is selected or nothing matches.
      /// </summary>
      void selectedHolidaySchedule_UpdateSelectedProgram(WELVINIAProgram obj)
      {
         ScheduleVM.HolidayScheduleSettings = Allholidayschedules;
         List<HolidaySchedule> listholidayschedules = HolidayScheduleSettingItemViewModel.GetFromHolidayScheduleSettingItems(Allholidayschedules.ToList());
         if (SelectedHolidaySchedule != null)
         {
            var schedule = listholidayschedules.FirstOrDefault(p => p is DateRangeHolidaySchedule && ((DateRangeHolidaySchedule)p).StartDate == SelectedHolidaySchedule.StartDate && ((DateRangeHolidaySchedule)p).EndDate == SelectedHolidaySchedule.EndDate);
            if (schedule != null)
            {
               schedule.Program = obj;
               schedule.ProgramID = obj.ID;

            }
            else
            {
               var otherschedule = listholidayschedules.FirstOrDefault(p => (p.GetType() != typeof(DateRangeHolidaySchedule) && p.Date == SelectedHolidaySchedule.Date));
               if (otherschedule != null)
               {
                  otherschedule.Program = obj;
                  otherschedule.ProgramID = obj.ID;
               }
            }
         }

         ScheduleVM.SetHolidaySchedule(listholidayschedules);
      }
      /// <summary>
      /// Replaces the current selection, as the old value, with holidayschedule. The new item's
      /// SelectedEffectYear picks the mode: zero rebuilds old and new for the shown year and
      /// replaces once; otherwise both are rebuilt for each year from 2015 to 2050 and each year's
      /// old copy is replaced.
      /// </summary>
      public void UpdateHolidaySchedule(HolidayScheduleSettingItemViewModel holidayschedule)
      {
         // Taken from the field before the selection is overwritten at the end of this method.
         HolidayScheduleSettingItemViewModel buildOldHolidayscheduleItem = selectedHolidaySchedule;
         int indexitem = this.holidayScheduleSettings.IndexOf(selectedHolidaySchedule);

         if (holidayschedule.SelectedEffectYear == 0)
         {
            HolidayScheduleSettingItemViewModel holidayscheduleitem1 = new HolidayScheduleSettingItemViewModel(buildOldHolidayscheduleItem, year, ScheduleVM.ListPrograms);
            HolidayScheduleSettingItemViewModel holidayscheduleitem2 = new HolidayScheduleSettingItemViewModel(holidayschedule, year, ScheduleVM.ListPrograms);
            ModifyHolidayScheduleRepeated(holidayscheduleitem1, holidayscheduleitem2);

         }
         else
         {
            for (int i = 2015; i <= 2050; i++)
            {
               HolidayScheduleSettingItemViewModel holidayscheduleitem1;
               HolidayScheduleSettingItemViewModel holidayscheduleitem2;
               // Fixed weekday holidays are rebuilt per year because their date moves; other types
               // are copied into year i by the item constructor.
               if (holidayschedule.Type == "FixedDayOfWeekSingleDayHoliday")
               {
                  BuildSingleHolidayScheduleBuilder builder = new FixedDayOfWeekSingleDayHolidayBuilder(i, holidayschedule.Day, holidayschedule.Week, holidayschedule.Month, holidayschedule.Description);
                  builder.BuildHoliday();
                  var buildholiday = builder.Schedule;
                  buildholiday.Description = holidayschedule.Description;
                  buildholiday.EffectingYear = holidayschedule.SelectedEffectYear;
                  buildholiday.HolidayScheduleType = holidayschedule.SelectedType;
                  buildholiday.ProgramID = 255;

                  HolidayScheduleSettingItemViewModel item1 = GetFromHolidaySchedules(buildholiday);
                  holidayscheduleitem2 = new HolidayScheduleSettingItemViewModel(item1, i, ScheduleVM.ListPrograms);
               }
               else
               {
                  holidayscheduleitem2 = new HolidayScheduleSettingItemViewModel(holidayschedule, i, ScheduleVM.ListPrograms);
               }

               // The old item is rebuilt the same way so that its per-year StartDate and EndDate
               // line up with the stored copies; its metadata is taken from the new item.
               if (buildOldHolidayscheduleItem.Type == "FixedDayOfWeekSingleDayHoliday")
               {
                  BuildSingleHolidayScheduleBuilder builder = new FixedDayOfWeekSingleDayHolidayBuilder(i, buildOldHolidayscheduleItem.Day, buildOldHolidayscheduleItem.Week, buildOldHolidayscheduleItem.Month, buildOldHolidayscheduleItem.Description);
                  builder.BuildHoliday();
                  var buildholiday = builder.Schedule;
                  buildholiday.Description = holidayschedule.Description;
                  buildholiday.EffectingYear = holidayschedule.SelectedEffectYear;
                  buildholiday.HolidayScheduleType = holidayschedule.SelectedType;
                  buildholiday.ProgramID = 255;

                  HolidayScheduleSettingItemViewModel item1 = GetFromHolidaySchedules(buildholiday);
                  holidayscheduleitem1 = new HolidayScheduleSettingItemViewModel(item1, i, ScheduleVM.ListPrograms);
               }
               else
               {
                  holidayscheduleitem1 = new HolidayScheduleSettingItemViewModel(buildOldHolidayscheduleItem, i, ScheduleVM.ListPrograms);
               }
               // Unlike AddHolidaySchedule there is no days-in-month check here, so all 36 years
               // from 2015 to 2050 are passed on.
               ModifyHolidayScheduleRepeated(holidayscheduleitem1, holidayscheduleitem2);
            }
         }
         HolidayScheduleSettings = new SortableObservableCollection<HolidayScheduleSettingItemViewModel>(
                        Allholidayschedules.Where(p => p.Date.Year == Year || p.StartDate.Year == Year).ToList());
         // Assigned through the field, so no Icon notification is raised; the visible list is
         // announced explicitly instead.
         selectedHolidaySchedule = holidayschedule;
         OnPropertyChanged(() => HolidayScheduleSettings);
      }

      /// <summary>
      /// Replaces, through the collection indexer, every item whose StartDate and EndDate both
      /// equal the old item's, and appends newvalue only when none matched. For example, an old
      /// copy spanning 1 to 3 May 2020 is swapped in place; if no such copy exists, the new copy is
      /// added.
      /// </summary>
      private void ModifyHolidayScheduleRepeated(HolidayScheduleSettingItemViewModel item, HolidayScheduleSettingItemViewModel newvalue)
      {
         bool flag = false;
         for (int i = 0; i < Allholidayschedules.Count; i++)
         {
            if (Allholidayschedules[i].StartDate == item.StartDate && Allholidayschedules[i].EndDate == item.EndDate)
            {
               Allholidayschedules[i] = newvalue;
               flag = true;
            }
         }
         if (flag == false)
         {
            Allholidayschedules.Add(newvalue);
         }
      }

      /// <summary>
      /// Adds nothing when the item overlaps anything in the visible year's list; only that list is
      /// checked, not other years. A one-off item (SelectedEffectYear 0) gets one copy for the
      /// shown year, and a repeating item gets one copy per year from 2015 to 2050 whose month has
      /// the needed day or days.
      /// </summary>
      public void AddHolidaySchedule(HolidayScheduleSettingItemViewModel holidayschedule)
      {
         if (!IsExistInHolidaySchedules(holidayschedule))
         {
            if (holidayschedule.SelectedEffectYear == 0)
            {
               HolidayScheduleSettingItemViewModel item = new HolidayScheduleSettingItemViewModel(holidayschedule, year, ScheduleVM.ListPrograms);
               Allholidayschedules.Add(item);
            }
            else 
            {
               for (int i = 2015; i <= 2050; i++)
               {
                  if (holidayschedule.Type == "DateRangeHolidaySchedule")
                  {
                     if (DateTime.DaysInMonth(i, holidayschedule.StartDate.Month) >= holidayschedule.StartDate.Day)
                     {
                        if (DateTime.DaysInMonth(i, holidayschedule.EndDate.Month) >= holidayschedule.EndDate.Day)
                        {
                           HolidayScheduleSettingItemViewModel item = new HolidayScheduleSettingItemViewModel(holidayschedule, i, ScheduleVM.ListPrograms);
                           Allholidayschedules.Add(item);
                        }
                     }                  
                  }
                  else if (holidayschedule.Type == "FixedDayOfWeekSingleDayHoliday")
                  {
                     BuildSingleHolidayScheduleBuilder builder = new FixedDayOfWeekSingleDayHolidayBuilder(i, holidayschedule.Day, holidayschedule.Week, holidayschedule.Month, holidayschedule.Description);
                     builder.BuildHoliday();
                     var buildholiday = builder.Schedule;
                     buildholiday.Description = holidayschedule.Description;
                     buildholiday.EffectingYear = holidayschedule.SelectedEffectYear;
                     buildholiday.HolidayScheduleType = holidayschedule.SelectedType;
                     buildholiday.ProgramID = 255;

                     // For fixed weekday holidays the day check uses the date rebuilt for year i.
                     HolidayScheduleSettingItemViewModel item1 = GetFromHolidaySchedules(buildholiday);
                     if (DateTime.DaysInMonth(i,item1.Date.Month)>=item1.Date.Day)
                     {
                        HolidayScheduleSettingItemViewModel item = new HolidayScheduleSettingItemViewModel(item1, i, ScheduleVM.ListPrograms);
                        Allholidayschedules.Add(item);
                     }                    
                  }
                  else
                  {
                     if (DateTime.DaysInMonth(i,holidayschedule.Date.Month)>=holidayschedule.Date.Day)
                     {
                        HolidayScheduleSettingItemViewModel item = new HolidayScheduleSettingItemViewModel(holidayschedule, i, ScheduleVM.ListPrograms);
                        Allholidayschedules.Add(item);
                     }
                  }
               }
            }

            // No SetHolidaySchedule call is made here; only the local collections change, and the
            // visible list is rebuilt by Date or StartDate year.
            HolidayScheduleSettings = new SortableObservableCollection<HolidayScheduleSettingItemViewModel>(Allholidayschedules.Where(p => p.Date.Year == Year || p.StartDate.Year == Year).ToList());
         }
      }

      /// <summary>
      /// Comparisons use .Date, so times of day are ignored. For a new range, an existing item
      /// conflicts when its Date lies in the range, when the new start or end lies inside its
      /// StartDate to EndDate span, or when the new range encloses that span; for example, an
      /// existing 1 to 5 March span against a new 4 to 10 March range matches on the start test. A
      /// single day conflicts when it equals an item's Date or falls inside an item's span.
      /// </summary>
      private bool IsExistInHolidaySchedules(HolidayScheduleSettingItemViewModel holidayschedule)
      {
         if (holidayschedule.Type == "DateRangeHolidaySchedule")
         {
            foreach (HolidayScheduleSettingItemViewModel item in HolidayScheduleSettings)
            {
               if ((item.Date.Date >= holidayschedule.StartDate.Date &&
                   item.Date.Date <= holidayschedule.EndDate.Date) ||
                   (holidayschedule.StartDate.Date >= item.StartDate.Date && holidayschedule.StartDate.Date <= item.EndDate.Date) ||
                   (holidayschedule.EndDate.Date >= item.StartDate.Date && holidayschedule.EndDate.Date <= item.EndDate.Date) ||
                   (holidayschedule.StartDate.Date <= item.StartDate.Date && holidayschedule.EndDate.Date >= item.EndDate.Date))
               {
                  return true;
               }
            }
         }
         else
         {
            foreach (HolidayScheduleSettingItemViewModel item in HolidayScheduleSettings)
            {
               if (item.Date.Date == holidayschedule.Date.Date ||(holidayschedule.Date.Date >= item.StartDate.Date &&
                   holidayschedule.Date.Date <= item.EndDate.Date))
               {
                  return true;
               }
            }
         }
         return false;
      }
      private bool CanDoAction()
      {
         return SelectedHolidaySchedule != null;
      }

      /// <summary>
      /// A null list gives null; otherwise each entity is converted through ScheduleVM in order.
      /// Unlike the single-item overload, this one has no null guard for ScheduleVM.
      /// </summary>
      private List<HolidayScheduleSettingItemViewModel> GetFromHolidaySchedules(List<HolidaySchedule> listholidayschedules)
      {
         if (listholidayschedules == null)
         {
            return null;
         }
         var settingListHolidaySchedulesVM = new List<HolidayScheduleSettingItemViewModel>();
         for (int i = 0; i < listholidayschedules.Count; i++)
         {
            settingListHolidaySchedulesVM.Add(ScheduleVM.GetFromHolidaySchedule(listholidayschedules[i]));
         }
         return settingListHolidaySchedulesVM;
      }
      #endregion

      #region Update grid
      /// <summary>
      /// Resets every item not on program ID 255 to the WEEKLY_PRGRAM constant; each item needs a
      /// SelectedProgram, since its ID is read without a null check.
      /// </summary>
      public void UpdategridHoliday()
      {
         if (Allholidayschedules != null)
         {
            foreach (var item in Allholidayschedules)
            {
               if (item.SelectedProgram.ID != 255)
                  item.SelectedProgram = WELVINIA.Framework.Domain.ProgramSetting.Schedule.Constant.WEEKLY_PRGRAM;
            }
         }
         // Reassigning the same collection runs the setter again, which re-attaches the
         // program-change handler and rebuilds the visible list.
         Allholidayschedules = Allholidayschedules;
      }
      #endregion
   }
}
