/*
 * Backs the view that edits and uploads today's program. The view model wraps a
 * TodayProgramSettingModel and lazily builds one EditProgramViewModel workspace from that model's
 * program. A start-time change is passed on to each workspace, and an upload runs only after the
 * user passes an authentication check. The view's Top and Left are mirrored into Position as they
 * change.
 */
using WELVINIA.App.Model.ProgramSetting;
using WELVINIA.App.Utilities;
using WELVINIA.App.ViewModel.ProgramSetting.Program;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Result = WELVINIA.Infrastructure.Utilities.Network.Result;

namespace WELVINIA.App.ViewModel
{
    public class TodayProgramSettingViewModel : ViewModelBase
    {
        #region PreviewWindow
        /// <summary>
        /// This constructor leaves TodayProgramSetting null, so reading Workspaces through it would
        /// throw NullReferenceException when GenerateWorkspaces reads the model.
        /// </summary>
        public TodayProgramSettingViewModel() { }
        #endregion

        #region Constructor
        ObservableCollection<WorkspaceViewModel> workspaces;

        public TodayProgramSettingViewModel(TodayProgramSettingModel programModel)
        {
            this.TodayProgramSetting = programModel;
          
        }
        #endregion

        #region ProgramModel
        public TodayProgramSettingModel TodayProgramSetting { get; set; }

        /// <summary>
        /// Reading Workspaces builds the list on first use. The cast assumes each workspace is an
        /// EditProgramViewModel, as GenerateWorkspaces produces; a workspace of another type,
        /// assigned through the setter, would throw InvalidCastException.
        /// </summary>
        public void ChangeStartTime(HourInDay time)
        {
            if(Workspaces!=null)
            {
                foreach (WorkspaceViewModel workspace in Workspaces)
                {
                    EditProgramViewModel program = (EditProgramViewModel)workspace;
                    program.ChangeStartTime(time);
                }
            }
        }
        #endregion


        #region WorkspaceViewModel
        /// <summary>
        /// Returns the collection of available workspaces to display.
        /// </summary>
        public ObservableCollection<WorkspaceViewModel> Workspaces
        {
            get
            {
                if (workspaces == null)
                {
                    workspaces = GenerateWorkspaces();
                }
                return workspaces;
            }
            set
            {
                SetProperty(ref workspaces, value);
            }
        }

        /// <summary>
        /// Builds one EditProgramViewModel whose choices are an unnamed program followed by today's
        /// program, with today's program selected. The selected item is the same instance that was
        /// added to the list.
        /// </summary>
        ObservableCollection<WorkspaceViewModel> GenerateWorkspaces()
        {
                ObservableCollection<WorkspaceViewModel> list = new ObservableCollection<WorkspaceViewModel>();
     
                EditProgramViewModel editProgram = new EditProgramViewModel();
                ObservableCollection<WELVINIAProgram> programCollection = new ObservableCollection<WELVINIAProgram>();

                programCollection.Add(new WELVINIAProgram()
                {
                    Name = ""
                });

                programCollection.Add(TodayProgramSetting.ProgramSetting.Program);
              
                editProgram.Programs = programCollection;
                editProgram.SelectedProgram = TodayProgramSetting.ProgramSetting.Program;
                list.Add(editProgram);
              
                return list;
        }

        #endregion

        #region UploadCommand

        ICommand uploadCommand;
        public ICommand UploadCommand
        {
            get { return uploadCommand ?? (uploadCommand = new DelegateCommand((param) => OnUploadCommand())); }
        }

        /// <summary>
        /// If authentication fails, the upload is skipped without a message. Only a SUCCESS result
        /// shows a confirmation; other results are silent, and any exception shows the generic
        /// failure message.
        /// </summary>
        void OnUploadCommand()
        {
            try
            {
                if (!Authentication.CheckUserNameToAuThen())
                    return;
                Result data = TodayProgramSetting.UploadSetting("");
                if (data == Result.SUCCESS)
                {
                    CustomMessageBox.ShowDialogInfo(Framework.Resources.Properties.Resources.MsgOperationSuccess);
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.OperationUnSuccess);
            }

        }

        #endregion
        #region CLOSE

        /// <summary>
        /// Each assignment updates both the bound property and Position.Top; Left below does the
        /// same with Position.Left.
        /// </summary>
        public int Top
        {
            set
            {
                SetProperty(ref top, value);
                Position.Top = value;
            }
            get
            {
                return top;
            }
        }

        public int Left
        {
            set
            {
                SetProperty(ref left, value);
                Position.Left = value;
            }
            get
            {
                return left;
            }
        }

        int top, left;
        #endregion
    }
}
