/*
 * Represents the top layer of the schedule priority chain. Holidays and weekly schedules hang
 * below a yearly schedule through LowerPriority, and the reverse HigherPriority link is set at the
 * same time. The order kept is yearly, then holiday, then weekly. Another yearly schedule for the
 * same date only replaces this one's program.
 */
using System;
using System.Windows;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    public class YearlySchedule : WELVINIAScheduleModel
    {
        public YearlySchedule(DateTime date, WELVINIAProgram p)
            : base(date, p)
        { }

        public YearlySchedule() { }

        protected override string RealColor
        {
            get { return "#ffb619"; }
        }

        public override void UpdateSchedule(WELVINIAScheduleModel schedule)
        {
            if (schedule is YearlySchedule)
                program = schedule.program;
            else if (schedule is HolidaySchedule || schedule is WeeklySchedule)
            {
                // With nothing below, the incoming holiday or weekly becomes the direct lower
                // entry.
                if (LowerPriority == null)
                {
                    schedule.HigherPriority = this;
                    LowerPriority = schedule;
                }
                else
                {
                    if (LowerPriority is HolidaySchedule)
                    {
                        if (schedule is HolidaySchedule)
                        {
                            // A new holiday replaces the existing one and takes over its lower
                            // weekly, if there is one. That weekly is then pointed back at the new
                            // holiday.
                            schedule.LowerPriority = LowerPriority.LowerPriority;
                            if (schedule.LowerPriority != null)
                                schedule.LowerPriority.HigherPriority = schedule;
                            LowerPriority = schedule;
                            schedule.HigherPriority = this;
                        }
                        else if (schedule is WeeklySchedule)
                        {
                            // A new weekly goes under the existing holiday, so the order stays
                            // yearly, holiday, weekly.
                            schedule.HigherPriority = LowerPriority;
                            LowerPriority.LowerPriority = schedule;
                        }
                    }

                    else if (LowerPriority is WeeklySchedule)
                    {
                        if (schedule is HolidaySchedule)
                        {
                            // The holiday is inserted between this yearly and the existing weekly.
                            // For example, yearly Y above weekly W becomes Y, then H, then W.
                            schedule.LowerPriority = LowerPriority;
                            LowerPriority.HigherPriority = schedule;
                            LowerPriority = schedule;
                            schedule.HigherPriority = this;
                        }
                        else if (schedule is WeeklySchedule)
                        {
                            // A new weekly directly replaces the current weekly below.
                            schedule.HigherPriority = this;
                            LowerPriority = schedule;
                        }
                    }
                }
            }
        }
    }
}
