/*
 * Program-setting workspace that exposes a fixed title and a one-item workspace list, plus an
 * obsolete class that supplies only a title.
 */
using System.Collections.ObjectModel;
namespace WELVINIA.App.ViewModel.ProgramSetting.Program
{
    public class ProgramViewModel : WorkspaceViewModel
    {
        #region Properties
        public ObservableCollection<WorkspaceViewModel> Workspaces
        {
            get
            {
                // Each read builds a new collection with a new EditProgramViewModel, so two reads
                // give different instances.
                return new ObservableCollection<WorkspaceViewModel>
                {
                    new EditProgramViewModel(),
                };
            }
        }

        public override string DisplayName
        {
            get { return "プログラム設定"; }
        }
        #endregion
    }

    [System.Obsolete("No use")]
    public class ViewProgramViewModel : WorkspaceViewModel
    {
        public override string DisplayName
        {
            get { return "View program"; }
        }
    }
}
