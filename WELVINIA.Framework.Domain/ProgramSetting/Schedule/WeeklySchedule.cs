/*
 * Represents the bottom layer of a schedule priority chain, where HigherPriority and LowerPriority
 * link the schedules of one date in both directions. Yearly schedules and holidays are attached
 * above a weekly schedule. They go either directly above it or by handing the request to whatever
 * already sits above. The delete methods unlink the yearly or holiday entry above and reconnect
 * the remaining neighbours, so that both link directions stay consistent.
 */
using System;
using System.Windows;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.MVVM;

namespace WELVINIA.Framework.Domain.ProgramSetting.Schedule
{
    public class WeeklySchedule : WELVINIAScheduleModel
    {
        public WeeklySchedule(DateTime date, WELVINIAProgram p)
            : base(date, p)
        { }

        public WeeklySchedule(DateTime date, WELVINIAProgram p, bool b)
            : base(date, p, b)
        { }

        public WeeklySchedule() { }

        protected override string RealColor
        {
            get { return "#63aae2"; }
        }

        /// <summary>
        /// Holidays with a program ID below 255 are inserted the same way as yearly schedules. A
        /// holiday with ID 255 removes the current holiday instead. Any other schedule only
        /// replaces this entry's program.
        /// </summary>
        public override void UpdateSchedule(WELVINIAScheduleModel schedule)
        {
            var dateString = schedule.Date.ToString("yyyyMMdd");

            if (schedule is YearlySchedule || (schedule is HolidaySchedule && schedule.ProgramID < 255))
            {
                // When an entry already sits above, the new schedule is handed up to it, and that
                // entry decides where the new one goes.
                if (HigherPriority != null)
                    HigherPriority.UpdateSchedule(schedule);
                else
                {
                    HigherPriority = schedule;
                    HigherPriority.LowerPriority = this;
                }
            }
            else if (schedule is HolidaySchedule && schedule.ProgramID == 255)
                DeleteHolidaySchedule();
            else
                program = schedule.program;
        }
        public override void DeleteYearlySchedule()
        {
            // Only a yearly schedule directly above is unlinked here. When a holiday sits in
            // between, the request is passed on to that holiday.
            if (HigherPriority != null)
            {
                if (HigherPriority is YearlySchedule)
                {
                    HigherPriority.LowerPriority = null;
                    HigherPriority = null;
                }

                else if (HigherPriority is HolidaySchedule)
                    HigherPriority.DeleteYearlySchedule();
            }
        }

        public override void DeleteHolidaySchedule()
        {
            // If a yearly sits above the holiday, the yearly is spliced directly above this weekly
            // and the holiday is detached on both sides. A holiday at the top is simply unlinked.
            // If something other than a yearly sits above the holiday, the chain is left
            // unchanged.
            if (HigherPriority != null && HigherPriority is HolidaySchedule)
            {
                var temp = HigherPriority;
                if (HigherPriority.HigherPriority != null)
                {
                    if (HigherPriority.HigherPriority is YearlySchedule)
                    {
                        HigherPriority.HigherPriority.LowerPriority = this;
                        HigherPriority = HigherPriority.HigherPriority;
                        temp.HigherPriority = null;
                        temp.LowerPriority = null;
                    }
                }
                else
                {
                    HigherPriority.LowerPriority = null;
                    HigherPriority = null;
                }
            }
        }
    }
}
