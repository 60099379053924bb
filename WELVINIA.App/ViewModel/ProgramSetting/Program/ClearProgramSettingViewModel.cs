/*
 * Backs a dialog that lets the user pick programs and schedule kinds to clear. The constructor
 * fills two checkbox lists: one SelectedItem per program from
 * WELVINIAProgramSettingBuilder.GenerateProgramsWithSetting, and three fixed schedule entries with
 * Ids 1, 2 and 3. The two check-all properties push their value onto every item of their list. On
 * OK, and only after a Yes answer, the checked programs go to the model's ResetPrograms and each
 * checked schedule Id is routed to the model, to TabMainScheduleViewModel, or to both. OK and
 * Cancel both end by raising Close.
 */
using WELVINIA.App.Model.ProgramSetting;
using WELVINIA.App.Utilities;
using WELVINIA.App.ViewModel.ProgramSetting.Schedule;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVINIA.App.Services;
using System.Windows;

namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    public class ClearProgramSettingViewModel : ViewModelBase
    {
        #region "Properties"
        /// <summary>
        /// Raised with a null sender and null arguments whenever either command finishes, including
        /// after the user answers No.
        /// </summary>
        public event EventHandler Close;

        /// <summary>
        /// Model that receives ResetPrograms and the yearly and holiday clear calls.
        /// </summary>
        private WELVINIAProgramSettingModel programsetting;

        /// <summary>
        /// Schedule tab whose weekly and holiday views are refreshed from OnOKCommand.
        /// </summary>
        private TabMainScheduleViewModel tabSchedule;
        
        private ObservableCollection<SelectedItem> programs;
        public ObservableCollection<SelectedItem> Programs
        {
            get
            {
                return programs;
            }
        }

        private ObservableCollection<SelectedItem> schedules;
        public ObservableCollection<SelectedItem> Schedules
        {
            get
            {
                return schedules;
            }
        }

        /// <summary>
        /// A null value is stored but changes no item; true or false is copied to IsSelected of
        /// every program row.
        /// </summary>
        private Nullable<bool> isCheckAllPrograms;
        public Nullable<bool> IsCheckAllPrograms
        {
            set
            {
                SetProperty(ref isCheckAllPrograms, value, "IsCheckAllPrograms");
                if (value != null)
                {
                    // ToList iterates a copy of the collection, and each row's own IsSelected
                    // setter raises its change notification.
                    Programs.ToList().ForEach(p => { p.IsSelected = value.Value; });
                }
            }
            get
            {
                return isCheckAllPrograms;
            }
        }

        private Nullable<bool> isCheckAllSchedule;
        /// <summary>
        /// Same rule as IsCheckAllPrograms, applied to the three schedule rows.
        /// </summary>
        public Nullable<bool> IsCheckAllSchedule
        {
            set
            {
                SetProperty(ref isCheckAllSchedule, value, "IsCheckAllSchedule");
                if (value != null)
                {
                    Schedules.ToList().ForEach(p => { p.IsSelected = value.Value; });
                }
            }
            get
            {
                return isCheckAllSchedule;
            }
        }
        #endregion


        #region "Contructor"
        /// <summary>
        /// ClearProgramSettingViewModel
        /// </summary>
        public ClearProgramSettingViewModel(WELVINIAProgramSettingModel programsetting, TabMainScheduleViewModel tabSchedule)
        {
            // Both lists are built before the check-all setters run below, because those setters
            // iterate Programs and Schedules and would otherwise dereference null.
            this.GeneratePrograms();
            this.GenerateSchedule();
            this.programsetting = programsetting;
            // Setting false clears every row's IsSelected and gives both check-all boxes a
            // definite starting value instead of null.
            IsCheckAllSchedule = false;
            IsCheckAllPrograms = false;
            this.tabSchedule = tabSchedule;
        }
        #endregion

        #region "Command"
        private ICommand okCommand;
        public ICommand OKCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(param => OnOKCommand());
                }
                return okCommand;
            }
        }
        /// <summary>
        /// Nothing is changed unless the user answers Yes; Close is raised either way.
        /// </summary>
        private void OnOKCommand()
        {
            if(CustomMessageBox.ShowDialog(Resources.ConfirmClearProgramSetting, Resources.TitleMessageQuestion, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Question) == WELVINIAMessageBoxResult.Yes)
            {
                // Only checked programs are passed; when none is checked the list handed to
                // ResetPrograms is empty.
                programsetting.ResetPrograms(Programs.Where(p => p.IsSelected).Select(p => p.Program).ToList());

                foreach (var item in Schedules)
                {
                    if (item.IsSelected)
                    {
                        // The Ids match those set in GenerateSchedule: 1 clears the yearly
                        // schedule in the model, 2 only asks the tab to rebuild its weekly
                        // setting, and 3 clears holidays in the model and then refreshes the
                        // holiday view.
                        if (item.Item.Id == 1)
                        {
                            programsetting.ClearYearLySchedule();
                        }
                        else if (item.Item.Id == 2)
                        {
                            tabSchedule.UpdateWeeklySetting();
                        }
                        else if (item.Item.Id == 3)
                        {
                            programsetting.ClearHolidaySchedule();
                            tabSchedule.UpdateHolidaySetting();
                        }
                    }
                }
            }

            if (this.Close != null)
                this.Close(null, null);
        }

        private ICommand cancelCommand;

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand(param => OnCancelCommand());
                }
                return cancelCommand;
            }
        }

        private void OnCancelCommand()
        {
            if (this.Close != null)
                this.Close(null, null);
        }
        #endregion

        #region "Method"
        /// <summary>
        /// One unselected row per program returned by the builder, kept in the builder's order.
        /// </summary>
        private void GeneratePrograms()
        {
            List<WELVINIAProgram> listProgram = WELVINIAProgramSettingBuilder.GenerateProgramsWithSetting();

            programs = new ObservableCollection<SelectedItem>();
            foreach(WELVINIAProgram program in listProgram)
            {
                programs.Add(new SelectedItem() { Program = program });
            }
        }

        /// <summary>
        /// These Ids are the keys OnOKCommand dispatches on; the display names come from resources.
        /// </summary>
        private void GenerateSchedule()
        {
            schedules = new ObservableCollection<SelectedItem>();
            schedules.Add(new SelectedItem() { Item = new Item() { Id = 1, Name = Resources.ScheduleYearly } });
            schedules.Add(new SelectedItem() { Item = new Item() { Id = 2, Name = Resources.ScheduleWeekly } });
            schedules.Add(new SelectedItem() { Item = new Item() { Id = 3, Name = Resources.ScheduleHoliday } });
        }
        #endregion
    }

    /// <summary>
    /// Row type shared by both lists: program rows set only Program, schedule rows set only Item,
    /// and IsSelected raises change notification for the bound checkbox.
    /// </summary>
    public class SelectedItem : BindableBase
    {
        public WELVINIAProgram Program
        {
            set;
            get;
        }

        private bool isSelected;
        public bool IsSelected
        {
            set
            {
                SetProperty(ref isSelected, value, "IsSelected");
            }
            get
            {
                return isSelected;
            }
        }

        public Item Item
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Plain id and name pair used by the schedule rows.
    /// </summary>
    public class Item
    {
        public int Id
        {
            set;
            get;
        }
        public string Name
        {
            set;
            get;
        }
    }
}
