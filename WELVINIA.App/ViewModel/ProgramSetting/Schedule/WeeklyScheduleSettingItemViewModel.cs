/*
 * One weekday of the weekly schedule that passes program changes of its WeeklySettingItem on to
 * its own listeners. When Setting is replaced, the subscription moves from the old item to the new
 * one, so only the current item's changes are forwarded.
 */
using System;
using WELVINIA.App.Model.ProgramSetting;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.App.ViewModel.ProgramSetting.Schedule
{
    /// <summary>
    /// One weekday of the weekly schedule
    /// </summary>
    public class WeeklyScheduleSettingItemViewModel : BindableBase
    {
        /// <summary>
        /// Raised when the program of the weekday changes
        /// </summary>
        public event Action<WELVINIAProgram> UpdateSelectedProgram;

        private WeeklySettingItem setting;

        /// <summary>
        /// The weekday and its program
        /// </summary>
        public WeeklySettingItem Setting
        {
            get { return setting; }
            set
            {
                if (setting != null)
                {
                    // Detaching before the swap stops a replaced item from still raising this view
                    // model's event.
                    setting.UpdateSelectedProgram -= Setting_UpdateSelectedProgram;
                }
                SetProperty(ref setting, value, "Setting");
                if (setting != null)
                {
                    setting.UpdateSelectedProgram += Setting_UpdateSelectedProgram;
                }
            }
        }

        private void Setting_UpdateSelectedProgram(WELVINIAProgram program)
        {
            // When no listener is attached, the change is dropped.
            if (UpdateSelectedProgram != null)
            {
                UpdateSelectedProgram(program);
            }
        }
    }
}
