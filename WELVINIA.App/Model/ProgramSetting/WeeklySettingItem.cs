/*
 * Represents one weekday row of a weekly schedule. An index from 0 to 6 picks the short and full
 * day labels from two parallel resource arrays ordered Sunday to Saturday. The row holds the
 * program chosen for that day and, optionally, the list it was chosen from. Assigning
 * SelectedProgram notifies bindings and then raises UpdateSelectedProgram with the new value, so
 * an owner can react.
 */
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure.MVVM;
using System;
using System.Collections.ObjectModel;
using System.Linq;
namespace WELVINIA.App.Model.ProgramSetting
{
    public class WeeklySettingItem :  BindableBase
    {
        /// <summary>
        /// Raised on every assignment to SelectedProgram, whether or not SetProperty found a
        /// change.
        /// </summary>
        public event Action<WELVINIAProgram> UpdateSelectedProgram;
        public int Index { get; set; }
        private WELVINIAProgram selectedProgram;
        public WELVINIAProgram SelectedProgram
        {
            get { return selectedProgram; }
            set { SetProperty(ref selectedProgram, value); if (UpdateSelectedProgram != null) UpdateSelectedProgram(selectedProgram); }
        }
        public String Day { get; set; }
        public String DayFull { get; set; }

        private ObservableCollection<WELVINIAProgram> listPrograms;
        public ObservableCollection<WELVINIAProgram> ListPrograms
        {
            get { return listPrograms; }
            set { SetProperty(ref listPrograms, value); }
        }

        /// <summary>
        /// Indexed by Index together with dayFull. Both arrays start at Sunday, so index 1 gives
        /// the Monday labels. An index outside 0 to 6 throws IndexOutOfRangeException.
        /// </summary>
        private String[] day = {Framework.Resources.Properties.Resources.LabelSun,
                                 Framework.Resources.Properties.Resources.LabelMon,
                                 Framework.Resources.Properties.Resources.LabelTue,
                                 Framework.Resources.Properties.Resources.LabelWed,
                                 Framework.Resources.Properties.Resources.LabelThu,
                                 Framework.Resources.Properties.Resources.LabelFri,
                                 Framework.Resources.Properties.Resources.LabelSat };

        private String[] dayFull = {   Framework.Resources.Properties.Resources.Sunday,
                                         Framework.Resources.Properties.Resources.Monday,
                                         Framework.Resources.Properties.Resources.Tuesday,
                                         Framework.Resources.Properties.Resources.Wednesday,
                                         Framework.Resources.Properties.Resources.Thursday,
                                         Framework.Resources.Properties.Resources.Friday,
                                         Framework.Resources.Properties.Resources.Saturday };
        /// <summary>
        /// Keeps the passed program as it is. The event fires during this assignment but has no
        /// handlers yet, because none can attach before construction ends.
        /// </summary>
        public WeeklySettingItem(int index, WELVINIAProgram selectProgram)
        {
            this.Index = index;
            this.SelectedProgram = selectProgram;
            this.Day = day[index];
            this.DayFull = dayFull[index];
        }
        /// <summary>
        /// Assigns the list first because the selection is looked up in it by IDStr.
        /// SelectedProgram therefore becomes the list's own instance, or null if no entry matches.
        /// selectProgram must not be null, or the lambda throws.
        /// </summary>
        public WeeklySettingItem(int index, WELVINIAProgram selectProgram, ObservableCollection<WELVINIAProgram> listprograms)
        {
            this.Index = index;
            this.Day = day[index];
            this.DayFull = dayFull[index];

            ListPrograms = listprograms;

            this.SelectedProgram = ListPrograms.FirstOrDefault(p => p.IDStr == selectProgram.IDStr);
        }

        /// <summary>
        /// Receives no program list; only the day labels come from index.
        /// </summary>
        public WeeklySettingItem(int index)
        {
            this.Index = index;
            this.SelectedProgram = ListPrograms != null ? ListPrograms.FirstOrDefault() : null;
            this.Day = day[index];
            this.DayFull = dayFull[index];
        }
    }
}
