/*
 * Gathers the program entries of every timeline grid into one list for a popup, ordered by start
 * time and then by end time. Info builds a new AllSettingProgramItems on every read, so it
 * reflects the grids' contents at that moment. Title and Content serve as the popup's notification
 * data.
 */
namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    using WELVINIA.Framework.Domain.ProgramSetting.Program;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using WELVINIA.App.Model;
    using WELVINIA.Infrastructure.MVVM.Interactivity;

    public class ListAllProgramViewModel : ViewModelBase, INotification
    {
        private readonly IEnumerable<TimelineGridViewModel> grids;

        /// <summary>
        /// The sequence is kept, not copied, and is enumerated again on every read of Info.
        /// </summary>
        public ListAllProgramViewModel(IEnumerable<TimelineGridViewModel> grids)
        {
            this.grids = grids;
        }

        public AllSettingProgramItems Info
        {
            get
            {
                // Entries from all grids go into one list before sorting, so the order spans
                // grids; for example, a 09:00 entry from the second grid comes before a 10:00
                // entry from the first.
                List <SettingProgramInfo> programInfos = new List<SettingProgramInfo>();
                foreach (TimelineGridViewModel grid in this.grids)
                {
                    programInfos.AddRange(grid.AllProgram);
                }

                AllSettingProgramItems settingProgramItems = new AllSettingProgramItems();

                // An empty list is passed on as is, so Info is never null.
                if (programInfos.Count > 0)
                {                    
                    programInfos = new List<SettingProgramInfo>(
                        programInfos.OrderBy(b => b.SettingInfo.Start).ThenBy(b => b.SettingInfo.End));
                }
               
                settingProgramItems.Info = programInfos;

                return settingProgramItems;
            }
        }

        private string title;

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                this.SetProperty(ref title, value, "Title");
            }
        }

        public object Content
        {
            get;
            set;
        }
    }
}
