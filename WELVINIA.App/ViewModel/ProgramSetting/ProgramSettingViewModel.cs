/*
 * Backs the program-setting window: it holds one WELVINIAProgramSettingModel, builds the
 * program-edit and schedule workspaces on demand, and exposes commands for file load and save,
 * network upload and download, CSV export, audio and system-setting import, and clearing. File
 * load, save and CSV export each start a background STA thread and then block in a modal
 * ShowProgress dialog that the thread closes through the application dispatcher. The showprogress
 * and newThread fields are shared by these operations, so each one overwrites them. Change
 * tracking is delegated to ProgramSetting.Setting, and successful load, save and download call
 * AcceptChanges so that IsChanged starts out false. The Workspaces getter must run before most
 * commands, because it creates editProgram and tabSchedule.
 */
namespace WELVINIA.App.ViewModel.ProgramSetting
{
    using WELVINIA.App.Model.ProgramSetting;
    using WELVINIA.App.Services;
    using WELVINIA.App.Utilities;
    using WELVINIA.App.View;
    using WELVINIA.App.View.ProgramSetting.Program;
    using WELVINIA.App.ViewModel.ProgramSetting.Program;
    using WELVINIA.App.ViewModel.ProgramSetting.Schedule;
    using WELVINIA.Framework.Domain;
    using WELVINIA.Framework.Domain.ProgramSetting.Program;
    using WELVINIA.Framework.Domain.Setting;
    using WELVINIA.Infrastructure;
    using WELVINIA.Infrastructure.MessageBox;
    using WELVINIA.Infrastructure.MVVM;
    using WELVINIA.Infrastructure.Utilities;
    using WELVINIA.Framework.Resources.Properties;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Input;
    using WELVINIA.Infrastructure.Utilities.Network;
    /// <summary>
    /// Implements IChangeTracking by forwarding AcceptChanges and IsChanged to the Setting object
    /// of the current ProgramSetting, so the tracked state is replaced whenever the model is
    /// replaced.
    /// </summary>
    public class ProgramSettingViewModel : ViewModelBase, System.ComponentModel.IChangeTracking
    {
        #region Private Members
        
        /// <summary>
        /// Assigned from TimelineServiceFactory in the constructor.
        /// </summary>
        private ITimelineService service;

        /// <summary>
        /// Both workspace fields stay null until GenerateWorkspaces runs. LoadFile,
        /// OnDownloadCommand, OnClearCommand and OnSaveCSVCommand use them without a null check, so
        /// those commands depend on Workspaces having been read first.
        /// </summary>
        private EditProgramViewModel editProgram;
        private TabMainScheduleViewModel tabSchedule;
        
        /// <summary>
        /// Set only by OnLoadsystemsettingCommand. After every file load or download it is passed
        /// again to editProgram.Loadsystemsetting, so the last imported system setting is
        /// reapplied. It stays null if none was imported.
        /// </summary>
        WELVINIASystemSetting systenSetting;

        #region Workspaces

        private ObservableCollection<WorkspaceViewModel> workspaces;

        #endregion // Workspace

        #endregion // Private Members

        /// <summary>
        /// The getter creates an empty model whenever the field is null, so callers never receive
        /// null. The setter raises no change notification, and it does not rebuild the workspaces.
        /// </summary>
        public WELVINIAProgramSettingModel ProgramSetting
        {
            get
            {
                // The constructor already assigns the field, so this branch only runs after the
                // setter has stored null.
                if(programsetting == null)
                {
                    programsetting = new WELVINIA.App.Model.ProgramSetting.WELVINIAProgramSettingModel();
                }

                return programsetting;
            }

            set { programsetting = value; }
        }

        #region Public Members

        public override string Icon
        {
            get { return ApplicationIcon.GetApplicationIcon(); }
        }

        private WELVINIAProgramSettingModel programsetting;
        /// <summary>
        /// Created once when the instance is built. Its type chooses the audio button label and the
        /// IsDevice330 result, and its Name appears in the window title.
        /// </summary>
        private WELVINIA.Framework.Domain.Device device = WELVINIA.Framework.Domain.DeviceFactory.CreateDevice();
        private string titleSettingProgram;
        private int top, left;
        private ICommand closingCommand;
        private ICommand loadCommand;
        private ICommand saveCommand;
        private ICommand downloadCommand;
        private ICommand uploadCommand;
        private ICommand saveCSVCommand;
        private ICommand loadaudioCommand;
        private ICommand loadsystemsettingCommand;
        private ICommand clearCommand;

        public string TitleSettingProgram
        {
            set
            {
                this.SetProperty(ref this.titleSettingProgram, value, "TitleSettingProgram");
            }
            get
            {   
                // Until a file has been loaded, saved or downloaded, the title shows the device
                // name combined with the new-file resource text.
                if (string.IsNullOrEmpty(this.titleSettingProgram))
                    return string.Format(Resources.TitleNewSettingProgram, device.Name, Resources.TitleNewFile);

                return this.titleSettingProgram;
            }
        }

        /// <summary>
        /// Fetches the timeline service, starts from an empty model, and marks it unchanged.
        /// </summary>
        public ProgramSettingViewModel()
        {
            this.service = TimelineServiceFactory.DefaultTimelineService();
            programsetting = new WELVINIAProgramSettingModel();

            // Without this call, a freshly created Setting could report IsChanged, and the first
            // load or download would then ask the user to confirm discarding changes.
            AcceptChanges();
        }

        public int Top
        {
            set
            {
                this.SetProperty(ref this.top, value, "Top");
                // The value is also written to Position.Top, in addition to the backing field used
                // for binding.
                Position.Top = value;
            }
            get
            {
                return this.top;
            }
        }

        public int Left
        {
            set
            {
                this.SetProperty(ref this.left, value, "Left");
                // The value is also written to Position.Left, in the same way as Top.
                Position.Left = value;
            }
            get
            {
                return this.left;
            }
        }


        public string LoadAudioButtonTitle
        {
            get
            {
                // A DevicePT330 gets its own label resource. Every other device type gets the
                // general one.
                if (this.device is DevicePT330)
                    return Resources.ButtonLoadAudioSetting330;

                return Resources.ButtonLoadAudioSetting;
            }
        }
        #endregion // Public Members

        #region Workspaces

        /// <summary>
        /// Returns the collection of available workspaces to display.
        /// </summary>
        public ObservableCollection<WorkspaceViewModel> Workspaces
        {
            get
            {
                if (this.workspaces == null)
                {
                    // The collection is built lazily on first read, and that read is also what
                    // creates editProgram and tabSchedule.
                    this.workspaces = GenerateWorkspaces();
                }
                return this.workspaces;
            }
            set
            {
                this.SetProperty(ref this.workspaces, value, "Workspaces");
            }
        }

        /// <summary>
        /// Creates the program edit and schedule workspaces.
        /// </summary>
        private ObservableCollection<WorkspaceViewModel> GenerateWorkspaces()
        {
            var collection = new ObservableCollection<WorkspaceViewModel>();

            // Both workspaces receive this view model as their parent. The edit workspace is added
            // first, so it sits at index 0 and the schedule workspace at index 1.
            this.editProgram = new EditProgramViewModel(this);
            this.tabSchedule = new TabMainScheduleViewModel(this);

            collection.Add(this.editProgram);
            collection.Add(tabSchedule);

            return collection;
        }
        #endregion // Workspaces
        #region ClosingCommand
        
        public ICommand ClosingCommand
        {
            get
            {
                if (closingCommand == null)
                {
                    closingCommand = new DelegateCommand((object param) => OnClosingCommand());

                }

                return closingCommand;
            }
        }

        private void OnClosingCommand()
        {
            if (this.editProgram != null)
            {
                // Closing rebuilds the edit workspace's audio setting. Nothing happens if the
                // workspaces were never created.
                this.editProgram.GenerateNewAudioSetting();
            }
        }

        #endregion // ClosingCommand

        #region LoadSettingCommand
        public ICommand LoadCommand
        {
            get
            {
                if (loadCommand == null)
                {
                    // The callback is invoked only from the worker thread's catch block, and
                    // always with a non-null exception. It reports the generic load error.
                    loadCommand = new DelegateCommand((object param) => OnLoadSetting((Exception action) =>
                    {
                        if (action != null)
                            CustomMessageBox.ShowDialogError(Resources.ErrorCodeLoadFileError);
                    }));
                }

                return loadCommand;
            }
        }

        
        #region Field 
        /// <summary>
        /// Shared by the load, save and CSV handlers and by showprogress_CancelHandler. Because the
        /// progress dialog is modal, the user cannot normally start a second operation while one is
        /// running.
        /// </summary>
        private ShowProgress showprogress;
        private Thread newThread;
       
        #endregion
        private void OnLoadSetting(Action<Exception> action)
        {
            try
            {
                #region confirm if there is a change then the user need to continue or not
                // Stays true unless there are unsaved changes and the user answers anything other
                // than Yes to the warning.
                bool kq = true;

                if (IsChanged)
                {
                    if (CustomMessageBox.ShowDialog(Resources.ConfirmLoad, Resources.TitleMsgWarning
                        , WELVINIAMessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) != WELVINIAMessageBoxResult.Yes)
                    {
                        kq = false;
                    }
                }
                #endregion
   
                if (kq)
                {
                    // An empty or null path, for example after a cancelled dialog, ends the
                    // command without touching the model.
                    var path = PopupDialog.ShowLoadFile(OperationMode.Programs);

                    if (!string.IsNullOrEmpty(path))
                    {
                        showprogress = new ShowProgress();

                        // measure progress init
                        showprogress.Title = Resources.TitleProgressScreenDataRead;
                        showprogress.Content = Resources.ContentProgressScreenDataRead;

                        // The Cancel button of the progress dialog is routed to
                        // showprogress_CancelHandler, which stops the worker thread and closes the
                        // dialog.
                        showprogress.CancelHandler += new Action(showprogress_CancelHandler);
                        {
                            // The thread body immediately dispatches LoadFile onto the UI thread,
                            // because LoadFile rebuilds the workspaces. The worker only queues
                            // that call, and it runs while the modal ShowDialog below is pumping
                            // messages.
                            newThread = new Thread(new ThreadStart(() =>
                            {
                                try
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {


                                        // LoadFile either returns true or throws, so on success
                                        // only the dialog close happens here. The null check skips
                                        // the close if cancel has already cleared the field.
                                        if (LoadFile(path))
                                        {
                                            if (showprogress != null)
                                            {
                                                showprogress.Close();
                                            }
                                        }

                                    });
                                }
                                catch (Exception ex)
                                {
                                    // An exception on the worker thread is reported through
                                    // action, which shows the generic load-error message. The
                                    // format-specific message in the outer catch is not chosen on
                                    // this path.
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {

                                        if (showprogress != null)
                                        {
                                            showprogress.Close();
                                        }

                                        action.Invoke(ex);
                                    });
                                }
                            }));

                            // STA is required here, and the same setting is used for the save and
                            // CSV threads.
                            newThread.SetApartmentState(ApartmentState.STA);
                            newThread.Start();
                        }

                        // Blocks until the dispatched callback or the cancel handler calls Close.
                        // Everything before this point runs before the load completes.
                        if (showprogress != null)
                            showprogress.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised on the UI thread before the worker starts are sorted here.
                // Invalid data, checksum and unit type failures get the invalid-format message,
                // and every other exception gets the generic load error.
                if (ex is Framework.Domain.Exception.InvalidDataException || ex is Framework.Domain.Exception.InvalidChecksumException ||
                ex is Framework.Domain.Exception.InvalidUnitTypeException)
                {
                    CustomMessageBox.ShowDialogError(Resources.ErrorCodeInvalidFormatNew);

                }
                else
                {
                    CustomMessageBox.ShowDialogError(Resources.ErrorCodeLoadFileError);

                }


            }
        }


        /// <summary>
        /// Called by the progress dialog's Cancel button and by the outer catch blocks of save and
        /// CSV export. It runs the same cleanup whether or not a thread or dialog currently exists.
        /// </summary>
        void showprogress_CancelHandler()
        {
            // this event run when the user click the cancel button        
            if (newThread != null)
            {
                // Aborts whichever worker thread was started last, since newThread is shared by
                // all file operations.
                newThread.Abort();
                newThread.DisableComObjectEagerCleanup();
            }

            if (showprogress != null)
            {
                showprogress.Close();
                // Clearing the field makes the null checks in any pending dispatcher callbacks
                // skip their Close call.
                showprogress = null;
            }
        }
        #endregion
        #region SaveSetting Command

        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    // As with load, the callback is only invoked with an exception from the worker
                    // thread. It shows the save-error message.
                    saveCommand = new DelegateCommand((object param) => OnSaveSetting((Exception action) =>
                    {
                        if (action != null)
                        {
                            CustomMessageBox.ShowDialogError(Resources.ErrorCodeSaveFileError);
                        }
                    }));
                }

                return saveCommand;
            }
        }

        private void OnSaveSetting(Action<Exception> action)
        {
            try
            {
                // The save path is chosen before any thread starts. An empty result means the user
                // cancelled.
                var path = PopupDialog.ShowSaveFile(OperationMode.Programs);

                if (!string.IsNullOrEmpty(path))
                {
                    showprogress = new ShowProgress();

                    // measure progress init
                    showprogress.Title = Resources.TitleProgressScreenDataWrite;
                    showprogress.Content = Resources.ContentProgressScreenDataWrite;

                    showprogress.CancelHandler += new Action(showprogress_CancelHandler);
                    {
                        newThread = new Thread(new ThreadStart(() =>
                        {
                            try
                            {
                                // Unlike load, Save runs directly on the worker thread. Only the
                                // dialog handling, title update and message boxes are marshalled
                                // to the dispatcher.
                                if (this.ProgramSetting.Save(path))
                                {
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        if (showprogress != null)
                                        {
                                            showprogress.Close();
                                        }

                                        // After a successful save the model counts as unchanged,
                                        // and the title switches to the saved file name. For
                                        // example, a path ending in \data\weekly.prg puts
                                        // "weekly.prg" into the title.
                                        AcceptChanges();

                                        this.TitleSettingProgram = string.Format(Resources.TitleNewSettingProgram, device.Name, Path.GetFileName(path));

                                        CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);

                                    });
                                }
                                else
                                {
                                    // A false result from Save is reported as missing write
                                    // permission, not as a general save error. The progress dialog
                                    // is still closed by the finally block.
                                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        CustomMessageBox.ShowDialogError(Resources.ErrorCodeFileNoPermissionWrite);
                                    });
                                }

                            }
                            catch (Exception ex)
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {

                                    if (showprogress != null)
                                    {
                                        showprogress.Close();
                                    }

                                    action.Invoke(ex);
                                });
                            }
                            finally
                            {
                                // Runs on every outcome, so the dialog is closed even when Save
                                // returns false. The null check tolerates the earlier closes and a
                                // cancel that has already nulled the field.
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {

                                    if (showprogress != null)
                                    {
                                        showprogress.Close();
                                    }
                                });
                            }
                        }));

                        newThread.SetApartmentState(ApartmentState.STA);
                        newThread.Start();
                    }

                    if (showprogress != null)
                        showprogress.ShowDialog();
                }
            }
            catch (Exception)
            {
                // Covers failures on the UI thread, such as the file dialog or thread start. It
                // stops any started thread and closes the dialog before reporting the save error.
                showprogress_CancelHandler();
                CustomMessageBox.ShowDialogError(Resources.ErrorCodeSaveFileError);
            }
        }

        #endregion
        #region DownloadCommand
        public ICommand DownloadCommand
        {
            get
            {
                if (downloadCommand == null)
                {
                    downloadCommand = new DelegateCommand((object param) => OnDownloadCommand());
                }

                return downloadCommand;
            }
        }
        #endregion
        #region UploadCommand
        public ICommand UploadCommand
        {
            get
            {
                if (uploadCommand == null)
                {
                    uploadCommand = new DelegateCommand((object param) => OnUploadCommand());
                }

                return uploadCommand;
            }
        }
        #endregion
        /// <summary>
        /// Loads a program file into the model and rebuilds both workspaces from it. It must run on
        /// the UI thread, and it is called both by the load worker through the dispatcher and
        /// directly by OnUploadCommand. It returns true on success, and any failure is rethrown to
        /// the caller.
        /// </summary>
        private bool LoadFile(string path)
        {
            try
            {
                // The current change time is read before Load replaces the model's settings,
                // because it is needed for the interim start-time call below.
                int changeTime = this.ProgramSetting.Setting.ProgramChangeTime.ToSeconds();
                this.ProgramSetting.Load(path);

                #region Edition
                // The edit grids are rebuilt from the newly loaded model first, because the
                // renaming loop below looks up rows in WorkGrids.
                this.editProgram.Init(this);

                if (this.ProgramSetting != null)
                {
                    // Each timeline block is renamed to the DisplayName of the grid row with the
                    // same ControlTargetID. WorkGrids index 0 is searched for audio-source blocks,
                    // 1 for external output, 2 for volume control and 3 for ControlOtherWELVINIA
                    // blocks. A block with no matching row gets an empty name, and timelines of
                    // other types are left unchanged.
                    foreach (WELVINIAProgram item in this.ProgramSetting.Setting.Programs)
                    {
                        foreach (ScheduleTimeline child in item.Settings)
                        {
                            if (child is PlayAudioSourceScheduleTimeline)
                            {
                                foreach (TimeBlockModel itemBlock in child.Timelines)
                                {
                                    var retrieve = this.editProgram.WorkGrids[0].Rows.FirstOrDefault(p => p.ControlTargetID == itemBlock.ControlTargetID);
                                    //update new timeline name
                                    itemBlock.Name = (retrieve != null) ? retrieve.DisplayName : "";
                                }
                            }
                            else if (child is ControlExternalOutputScheduleTimeline)
                            {
                                foreach (TimeBlockModel itemBlock in child.Timelines)
                                {
                                    var retrieve = this.editProgram.WorkGrids[1].Rows.FirstOrDefault(p => p.ControlTargetID == itemBlock.ControlTargetID);
                                    //update new timeline name
                                    itemBlock.Name = (retrieve != null) ? retrieve.DisplayName : "";
                                }
                            }
                            else if (child is VolumeControlScheduleTimeline)
                            {
                                foreach (TimeBlockModel itemBlock in child.Timelines)
                                {
                                    var retrieve = this.editProgram.WorkGrids[2].Rows.FirstOrDefault(p => p.ControlTargetID == itemBlock.ControlTargetID);
                                    //update new timeline name
                                    itemBlock.Name = (retrieve != null) ? retrieve.DisplayName : "";
                                }
                            }
                            else if (child is ControlOtherWELVINIAScheduleTimeline)
                            {
                                foreach (TimeBlockModel itemBlock in child.Timelines)
                                {
                                    var retrieve = this.editProgram.WorkGrids[3].Rows.FirstOrDefault(p => p.ControlTargetID == itemBlock.ControlTargetID);
                                    //update new timeline name
                                    itemBlock.Name = (retrieve != null) ? retrieve.DisplayName : "";
                                }

                            }
                        }
                    }
                }
               //for fix bug time change when connect by ip, reset change time
                StartTimeTimelineRow.SetChangeTime(new HourInDay(changeTime + 1));
                // The start time is first set from the pre-load change time plus one. The calls
                // near the end of this method then set it again from the loaded file's
                // ProgramChangeTime, and those later calls determine the final value.
                editProgram.ChangeStartTime(new HourInDay(changeTime + 1));
                #endregion

                #region Schedule
                // The schedule tab is rebuilt only after the edit grids and block names are
                // updated.
                this.tabSchedule.Init(this);
                #endregion

                #region SystemSetting
                // Reapplies the last imported system setting, which may be null, to the rebuilt
                // edit workspace.
                if (this.editProgram != null)
                    this.editProgram.Loadsystemsetting(systenSetting);
                #endregion

                #region StartTimeProgram

                StartTimeTimelineRow.SetChangeTime(this.ProgramSetting.Setting.ProgramChangeTime);
                editProgram.ChangeStartTime(this.ProgramSetting.Setting.ProgramChangeTime);

                #endregion
                // Marks the freshly loaded model unchanged, so a following load, upload or
                // download does not ask for confirmation.
                AcceptChanges();

                this.TitleSettingProgram = string.Format(Resources.TitleNewSettingProgram, device.Name, Path.GetFileName(path));

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs entirely on the UI thread without a progress dialog. It loads the chosen file into
        /// this view model, then uploads it if authentication passes. Exceptions from the file load
        /// or the upload all end in the catch at the bottom.
        /// </summary>
        private void OnUploadCommand()
        {
            try
            {
                #region confirm if there is a change then the user need to continue or not

                bool kq = true;

                if (IsChanged)
                {
                    if (CustomMessageBox.ShowDialog(Resources.ConfirmUpload, Resources.TitleMsgWarning
                        , WELVINIAMessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) != WELVINIAMessageBoxResult.Yes)
                    {
                        kq = false;
                    }
                }

                #endregion

                if (kq)
                {
                    var path = PopupDialog.ShowLoadFile(OperationMode.ProgramsNetwork);

                    if (!string.IsNullOrEmpty(path))
                    {
                        bool isUploadToday = false;
                        // Asked before loading, and the answer only selects which upload method
                        // runs.
                        if (CustomMessageBox.ShowDialogConfirm(Resources.ConfirmUploadTodayProgramSetting, WELVINIAMessageBoxButton.YesNo) == WELVINIAMessageBoxResult.Yes)
                        {
                            isUploadToday = true;
                        }

                        // The file is loaded, and shown, even if authentication then fails. Its
                        // return value is not needed, because failures arrive as exceptions.
                        this.LoadFile(path);

                        // Nothing is sent unless this check passes, and a failed check produces no
                        // message here.
                        if (Authentication.CheckUserNameToAuThen())
                        {
                            // This initial value is always replaced by one of the two branches
                            // below.
                            WELVINIA.Infrastructure.Utilities.Network.Result result = Result.Yes;

                            if (isUploadToday)
                            {
                                result = this.programsetting.UploadSettingWithTodayProrgam(path);
                               
                            }
                            else
                            {
                                result = this.programsetting.UploadSetting(path);
                            }

                            // Only SUCCESS produces feedback here. Any other result is not
                            // reported by this method.
                            if (result == Result.SUCCESS)
                            {
                                CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                 // Sorted the same way as in OnLoadSetting. Format errors get the invalid-format
                 // message and everything else gets the operation-failed message.
                 if (ex is Framework.Domain.Exception.InvalidDataException || ex is Framework.Domain.Exception.InvalidChecksumException ||
                ex is Framework.Domain.Exception.InvalidUnitTypeException)
                {
                    CustomMessageBox.ShowDialogError(Resources.ErrorCodeInvalidFormatNew);

                }
                else
                    CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        /// <summary>
        /// Downloads the setting into a user-chosen file and the current model, then refreshes the
        /// workspaces. It runs on the UI thread, and all exceptions map to the operation-failed
        /// message.
        /// </summary>
        private void OnDownloadCommand()
        {
            try
            {
                #region confirm if there is a change then the user need to continue or not
                bool kq = true;

                if (IsChanged)
                {
                    if (CustomMessageBox.ShowDialog(Resources.ConfirmDownload, Resources.TitleMsgWarning
                        , WELVINIAMessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) != WELVINIAMessageBoxResult.Yes)
                    {
                        kq = false;
                    }
                }
                #endregion

                if (kq)
                {
                    var path = PopupDialog.ShowSaveFile(OperationMode.ProgramsNetwork);

                    if (!string.IsNullOrEmpty(path))
                    {
                        if (Authentication.CheckUserNameToAuThen())
                        {
                            var result = this.programsetting.DownloadSetting(path);

                            #region ProgramSetting
                            // The edit workspace is rebuilt before the result is checked, so it
                            // reflects the model's state even when the download did not succeed.
                            this.editProgram.Init(this);
                            #endregion

                            if (result == Result.SUCCESS)
                            {
                                #region StartTimeProgram

                                StartTimeTimelineRow.SetChangeTime(programsetting.Setting.ProgramChangeTime);
                                // Here the edit workspace takes StartTimeTimelineRow.StartTimes
                                // after setting the change time. LoadFile instead passes
                                // ProgramChangeTime to ChangeStartTime directly.
                                this.editProgram.ChangeStartTime(StartTimeTimelineRow.StartTimes);

                                #endregion
                                #region Schedule
                                this.tabSchedule.Init(this);
                                #endregion

                                #region SystemSetting
                                if (this.editProgram != null)
                                    this.editProgram.Loadsystemsetting(systenSetting);
                                #endregion

                                CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);

                                // The success message is shown first. The model is then marked
                                // unchanged, and the title takes the downloaded file's name.
                                AcceptChanges();

                                this.TitleSettingProgram = string.Format(Resources.TitleNewSettingProgram, device.Name, Path.GetFileName(path));
                            }

                        }
                    }
                }


            }
            catch
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        #region saveCSVCommand
        public ICommand SaveCSVCommand
        {
            get
            {
                if (saveCSVCommand == null)
                {
                    // The callback is only invoked with an exception from the CSV worker thread.
                    // It shows the operation-failed message.
                    saveCSVCommand = new DelegateCommand((object param) => OnSaveCSVCommand((Exception action) =>
                    {
                        if (action != null)
                        {
                            CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
                        }
                    }));
                }

                return saveCSVCommand;
            }
        }
        private void OnSaveCSVCommand(Action<Exception> action)
        {
            try
            {
                // The WinForms dialog's return value is ignored. A cancelled dialog leaves
                // FileName empty, and that empty value is what the check below uses to stop.
                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();

                dlg.Filter = "File CSV|*.csv";

                dlg.ShowDialog();

                if (!string.IsNullOrEmpty(dlg.FileName))
                {
                    // Progress bar
                    showprogress = new ShowProgress();
                    // measure progress init
                    showprogress.Title = Resources.TitleProgressScreenDataWrite;
                    showprogress.Content = Resources.ContentProgressScreenDataWrite;

                    showprogress.CancelHandler += new Action(showprogress_CancelHandler);
                    // Progress bar



                    #region  Running............
                    newThread = new Thread(new ThreadStart(() =>
                    {
                        try
                        {
                            // The CSV is written on the worker thread from the model and the
                            // current edit grids. On success the info message is shown first, and
                            // the progress dialog is closed and cleared in a second dispatcher
                            // call.
                            if (this.ProgramSetting.SaveFileCSV(dlg.FileName, editProgram.WorkGrids))
                            {
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);

                                });
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (showprogress != null)
                                    {
                                        showprogress.Close();
                                        showprogress = null;
                                    }
                                });
                            }
                            newThread.DisableComObjectEagerCleanup();
                        }
                        catch (Exception ex)
                        {
                            // On failure the dialog is closed and the exception is passed to
                            // action, which shows the operation-failed message.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {

                                if (showprogress != null)
                                {
                                    showprogress.Close();
                                }

                                action.Invoke(ex);
                            });
                        }
                    }));
                    #endregion
                    {
                        newThread.SetApartmentState(ApartmentState.STA);
                        newThread.Start();
                    }
                    if (showprogress != null)
                        showprogress.ShowDialog();
                }
            }
            catch (Exception)
            {
                // Same cleanup-then-report sequence as the save command, using the
                // operation-failed message.
                showprogress_CancelHandler();
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }
        #endregion
        #region LoadAudio
        public ICommand LoadaudioCommand
        {
            get
            {
                if (loadaudioCommand == null)
                {
                    loadaudioCommand = new DelegateCommand((object param) => OnLoadaudioCommand());
                }

                return loadaudioCommand;
            }
        }
        /// <summary>
        /// Imports an audio setting file into the model and regenerates the edit workspace's audio
        /// sources from ProgramSetting.AudioSetting. This runs synchronously on the UI thread.
        /// </summary>
        private void OnLoadaudioCommand()
        {
            try
            {
                var path = PopupDialog.ShowLoadFile(OperationMode.AudioSetting);

                if (!string.IsNullOrEmpty(path))
                {
                    this.ProgramSetting.LoadAudio(path);

                    //set lại danh sách các audio source

                    if (this.editProgram != null)
                        this.editProgram.GenerateAudioSetting(this.ProgramSetting.AudioSetting);
                    CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                }
            }
            catch (Exception ex)
            {
                // If HandleExceptionNetwork.HandleException returns false, the whole command runs
                // again from the file dialog. A true result ends the command, and cancelling the
                // dialog on a retry also ends it.
                if (!HandleExceptionNetwork.HandleException(ex))
                {
                    OnLoadaudioCommand();
                }
            }
        }
        #endregion

        #region LoadSystem
        public ICommand LoadsystemsettingCommand
        {
            get
            {
                if (loadsystemsettingCommand == null)
                {
                    loadsystemsettingCommand = new DelegateCommand((object param) => OnLoadsystemsettingCommand());
                }

                return loadsystemsettingCommand;
            }
        }
        /// <summary>
        /// Imports a system setting file and keeps the result in systenSetting, so later file loads
        /// and downloads reapply it. The edit workspace is updated immediately if it exists.
        /// </summary>
        private void OnLoadsystemsettingCommand()
        {
            try
            {
                var path = PopupDialog.ShowLoadFile(OperationMode.SystemSetting);

                if (!string.IsNullOrEmpty(path))
                {
                    this.ProgramSetting.LoadSytemsetting(path);
                    systenSetting = this.ProgramSetting.SystemSetting;
                    if (this.editProgram != null)
                        this.editProgram.Loadsystemsetting(systenSetting);
                }
            }
            catch (Exception ex)
            {
                // The retry rule is the same as for the audio import: a false result from
                // HandleException reopens the file dialog.
                if (!HandleExceptionNetwork.HandleException(ex))
                {
                    OnLoadsystemsettingCommand();
                }
            }
        }
        #endregion
        #region ClearCommand
        public ICommand ClearCommand
        {
            get
            {
                if (clearCommand == null)
                {
                    clearCommand = new DelegateCommand((object param) => OnClearCommand());
                }

                return clearCommand;
            }
        }

        /// <summary>
        /// Opens the modal clear dialog with the model and the schedule workspace. The dialog's
        /// view model closes the view by raising its Close event. After the dialog returns, both
        /// workspaces are rebuilt from the model, whatever the dialog did.
        /// </summary>
        private void OnClearCommand()
        {
            ClearProgramSettingView clearView = new ClearProgramSettingView();
            ClearProgramSettingViewModel clearViewModel = new ClearProgramSettingViewModel(this.ProgramSetting,this.tabSchedule);

            clearViewModel.Close += (object o, EventArgs s) => {
                 clearView.Close();
            };

            clearView.DataContext = clearViewModel;
            clearView.ShowDialog();

            //Load lại giao diện khi thực hiện Clear
            this.editProgram.Init(this);
            this.tabSchedule.Init(this);

        }

        #endregion

        /// <summary>
        /// Returns true when the device is not a DevicePT330, and false for a DevicePT330.
        /// </summary>
        public bool IsDevice330
        {
            get
            {
                return !(device is DevicePT330);
            }
        }

        #region IChangeTracking
        /// <summary>
        /// Resets change tracking on the current model's Setting, and any exception is rethrown
        /// unchanged.
        /// </summary>
        public void AcceptChanges()
        {
            try
            {
                this.ProgramSetting.Setting.AcceptChanges();

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Read by the load, upload and download commands to decide whether to ask before replacing
        /// the current setting.
        /// </summary>
        public bool IsChanged
        {
            get { return this.ProgramSetting.Setting.IsChanged; }
        }

        /// <summary>
        /// Rebuilds the edit workspace's audio setting, the same call the closing command makes. It
        /// does nothing if the workspaces were never created, and exceptions are rethrown to the
        /// caller.
        /// </summary>
        public void ClearAudioSource()
        {
            try
            {
                if (this.editProgram != null)
                {
                    this.editProgram.GenerateNewAudioSetting();
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }
        #endregion // IChangeTracking
    }

}
