/*
 * Audio setting screen that owns one WELVINIAAudioSettingModel, built on the default library
 * folder. Its commands load the setting from a file, save it on a worker thread behind a
 * cancellable progress dialog, download it from or upload it to the unit, export it as CSV, and
 * switch a remote mode that edits the unit's setting directly. After each load, download or mode
 * switch, the SD message and playlist tabs are rebuilt and AcceptChanges marks the new state as
 * unchanged. Change tracking reads the model's inner audiosetting object, so IsChanged decides
 * whether a load or download first asks before dropping edits.
 */
namespace WELVINIA.App.ViewModel.AudioSetting
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using WELVINIA.App.Model.AudioSetting;
    using WELVINIA.App.Utilities;
    using WELVINIA.Framework.Domain;
    using WELVINIA.Framework.Domain.AudioSetting;
    using WELVINIA.Framework.Resources.Properties;
    using WELVINIA.Infrastructure.MessageBox;
    using WELVINIA.Infrastructure.MVVM;
    using WELVINIA.Infrastructure.Utilities;
    using WELVINIA.Infrastructure.Utilities.Network;

    /// <summary>
    /// The audio setting screen: holds the audio setting with the library, SD message and playlist tabs,
    /// and loads, saves, downloads, uploads and exports it.
    /// </summary>
    public class AudioSettingMainViewModel : ViewModelBase, System.ComponentModel.IChangeTracking
    {
        #region Private Members

        /// <summary>
        /// Created once for each instance. The device decides whether the playlist tab exists and
        /// which screen name the title uses.
        /// </summary>
        private Device device = DeviceFactory.CreateDevice();
        private WELVINIAAudioSettingModel audioSetting;
        private ObservableCollection<WorkspaceViewModel> workspaces;
        private string titleAudioSetting;
        private bool isRemoteMode;
        /// <summary>
        /// Progress dialog of the current save. The cancel handler sets it to null, so the worker's
        /// own close call is then skipped.
        /// </summary>
        private ShowProgress showprogress;
        /// <summary>
        /// Worker thread of the current save, kept so that the cancel handler can stop it and wait
        /// for it.
        /// </summary>
        private Thread newThread;
        /// <summary>
        /// Set by the cancel handler and checked after the progress dialog returns, to tell a
        /// cancelled save from a finished one.
        /// </summary>
        private bool isCancelled;
        private ICommand loadCommand;
        private ICommand saveCommand;
        private ICommand downloadCommand;
        private ICommand uploadCommand;
        private ICommand saveCSVCommand;
        private ICommand remoteModeCommand;
        private ICommand reflectCommand;

        #endregion // Private Members

        public AudioSettingMainViewModel()
        {
            // The model starts from the default library folder. Accepting changes right away makes
            // this start state count as unchanged, so the first load asks no confirmation.
            audioSetting = new WELVINIAAudioSettingModel(FolderFactory.GetDefaultLibraryFolder());

            AcceptChanges();
        }

        #region Public Members

        /// <summary>
        /// The audio setting with the library.
        /// </summary>
        public WELVINIAAudioSettingModel AudioSetting
        {
            get { return audioSetting; }
        }

        public override string Icon
        {
            get { return ApplicationIcon.GetApplicationIcon(); }
        }

        public string TitleAudioSetting
        {
            set
            {
                this.SetProperty(ref this.titleAudioSetting, value, "TitleAudioSetting");
            }
            get
            {
                // With no file name set yet, the title is built as "<device name> - <screen> -
                // <new-file text>".
                if (string.IsNullOrEmpty(this.titleAudioSetting))
                    return GetTitle(Resources.TitleNewFile);

                return this.titleAudioSetting;
            }
        }

        /// <summary>
        /// True while the SD messages of the unit are edited directly.
        /// </summary>
        public bool IsRemoteMode
        {
            get { return isRemoteMode; }
            set { SetProperty(ref isRemoteMode, value, "IsRemoteMode"); }
        }

        #endregion // Public Members

        #region Workspaces

        /// <summary>
        /// The tabs: [0] library registration, [1] SD message registration, [2] playlists (not on the PT330).
        /// </summary>
        public ObservableCollection<WorkspaceViewModel> Workspaces
        {
            get
            {
                if (this.workspaces == null)
                {
                    // Built on first read. The tab order is index 0 library, index 1 SD messages
                    // and index 2 playlists, and RefreshSettingWorkspaces depends on these
                    // positions.
                    this.workspaces = GenerateWorkspaces();
                }
                return this.workspaces;
            }
            set
            {
                this.SetProperty(ref this.workspaces, value, "Workspaces");
            }
        }

        private ObservableCollection<WorkspaceViewModel> GenerateWorkspaces()
        {
            var collection = new ObservableCollection<WorkspaceViewModel>();

            collection.Add(new LibraryRegistrationWorkspaceViewModel(this));
            collection.Add(new SDMessageRegistrationWorkSpaceViewModel(this));
            // A PT330 gets only the first two tabs.
            if (!(device is DevicePT330))
            {
                collection.Add(new PlaylistCreateWorkspaceViewModel(this));
            }

            return collection;
        }

        /// <summary>
        /// Shows the SD messages and playlists of the current audio setting again.
        /// </summary>
        private void RefreshSettingWorkspaces()
        {
            // Replacing item 1 of the ObservableCollection raises a Replace change, so the bound
            // tabs show a new view model that reads the current setting. The true argument builds
            // it for remote mode.
            if (IsRemoteMode)
                Workspaces[1] = new SDMessageRegistrationWorkSpaceViewModel(this, true);
            else
                Workspaces[1] = new SDMessageRegistrationWorkSpaceViewModel(this);

            // The playlist tab exists only when it was created, which means the device is not a
            // PT330.
            if (Workspaces.Count > 2)
            {
                Workspaces[2] = new PlaylistCreateWorkspaceViewModel(this);
            }
        }

        #endregion // Workspaces

        #region LoadCommand

        public ICommand LoadCommand
        {
            get
            {
                if (loadCommand == null)
                {
                    // CanExecute is false in remote mode, so a file load cannot overwrite the
                    // setting read from the unit.
                    loadCommand = new DelegateCommand(param => OnLoadSetting(), param => !IsRemoteMode);
                }
                return loadCommand;
            }
        }

        private void OnLoadSetting()
        {
            try
            {
                if (IsChanged)
                {
                    // Any answer other than Yes, including closing the box, keeps the unsaved
                    // edits and stops the load.
                    if (CustomMessageBox.ShowDialog(Resources.ConfirmLoad, Resources.TitleMsgWarning
                        , WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning) != WELVINIAMessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                var path = PopupDialog.ShowLoadFile(OperationMode.AudioSetting);
                if (!string.IsNullOrEmpty(path))
                {
                    // Loads first, then rebuilds the tabs, then accepts changes, so the loaded
                    // state becomes the unchanged baseline.
                    this.AudioSetting.Load(path);
                    RefreshSettingWorkspaces();
                    AcceptChanges();
                    // The title uses the name of the folder that holds the chosen file. For
                    // example, C:\A\Shop1\file gives "Shop1".
                    this.TitleAudioSetting = GetTitle(Path.GetFileName(Path.GetDirectoryName(path)));
                }
            }
            catch (Exception ex)
            {
                // Format, checksum and unit-type exceptions show the invalid-format message; any
                // other failure shows the generic load error.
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

        #endregion // LoadCommand

        #region SaveCommand

        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    saveCommand = new DelegateCommand(param => OnSaveSetting(), param => !IsRemoteMode);
                }
                return saveCommand;
            }
        }

        private void OnSaveSetting()
        {
            try
            {
                var path = PopupDialog.ShowSaveFile(OperationMode.AudioSetting);
                if (string.IsNullOrEmpty(path))
                {
                    return;
                }

                // The setting is written into a hidden folder beside the target folder first.
                string pathTemp = Path.GetDirectoryName(path) + "_temp";
                // These locals are captured by the worker lambda and read here once the dialog has
                // closed. For a path C:\A\Shop1\file, pathTemp above is C:\A\Shop1_temp.
                bool isSaved = false;
                Exception returnException = null;
                // Reset so that a cancel from an earlier save does not count for this one.
                isCancelled = false;

                showprogress = new ShowProgress();
                showprogress.Title = Resources.TitleProgressScreenDataWrite;
                showprogress.Content = Resources.ContentProgressScreenDataWrite;
                showprogress.CancelHandler += new Action(showprogress_CancelHandler);

                // The worker stores any exception instead of letting it escape, so it can be
                // rethrown on this thread. It then closes the dialog through the dispatcher,
                // because a WPF window can only be closed on the thread that owns it.
                newThread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        isSaved = this.AudioSetting.Save(path, pathTemp);
                    }
                    catch (Exception ex)
                    {
                        returnException = ex;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (showprogress != null)
                        {
                            showprogress.Close();
                        }
                    });
                }));
                newThread.SetApartmentState(ApartmentState.STA);
                newThread.Start();

                // ShowDialog blocks until the worker or the cancel handler closes the dialog, so
                // the checks below see the final values of isCancelled, returnException and
                // isSaved.
                showprogress.ShowDialog();

                if (isCancelled)
                {
                    // CancelSave has put back the setting as it was before the save
                    RefreshSettingWorkspaces();
                    return;
                }
                if (returnException != null)
                {
                    // Rethrowing sends the worker's failure to the outer catch, which shows the
                    // generic save error.
                    throw returnException;
                }

                if (isSaved)
                {
                    AcceptChanges();
                    this.TitleAudioSetting = GetTitle(Path.GetFileName(Path.GetDirectoryName(path)));
                    CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                }
                else
                {
                    // When Save returns false without throwing, a write-permission error is shown
                    // and the change state is left as it was.
                    CustomMessageBox.ShowDialogError(Resources.ErrorCodeFileNoPermissionWrite);
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.ErrorCodeSaveFileError);
            }
        }

        /// <summary>
        /// Runs when the user clicks cancel on the progress dialog. It stops the worker and waits
        /// with Join until the worker has ended, so CancelSave restores the setting only after all
        /// writing has stopped.
        /// </summary>
        void showprogress_CancelHandler()
        {
            // this event run when the user click the cancel button
            isCancelled = true;
            if (newThread != null)
            {
                newThread.Abort();
                newThread.Join();
                this.AudioSetting.CancelSave();
            }

            if (showprogress != null)
            {
                showprogress.Close();
                // Clearing the field makes the worker's dispatcher callback skip closing a dialog
                // that is already closed.
                showprogress = null;
            }
        }

        #endregion // SaveCommand

        #region DownloadCommand

        public ICommand DownloadCommand
        {
            get
            {
                if (downloadCommand == null)
                {
                    downloadCommand = new DelegateCommand(param => OnDownloadCommand(), param => !IsRemoteMode);
                }
                return downloadCommand;
            }
        }

        private void OnDownloadCommand()
        {
            try
            {
                if (IsChanged)
                {
                    if (CustomMessageBox.ShowDialog(Resources.ConfirmDownload, Resources.TitleMsgWarning
                        , WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning) != WELVINIAMessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                var path = PopupDialog.ShowSaveFile(OperationMode.AudioSetting);
                // The user check runs only when a path was chosen, because the && stops at an
                // empty path.
                if (!string.IsNullOrEmpty(path) && Authentication.CheckUserNameToAuThen())
                {
                    // the setting and its wav files are written into the chosen folder
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // A result other than SUCCESS ends quietly; an error message appears only when
                    // an exception is thrown.
                    Result result = this.AudioSetting.DownloadSetting(path);
                    if (result == Result.SUCCESS)
                    {
                        // Follows the same refresh, accept and title order as a load, so the
                        // downloaded setting becomes the unchanged baseline.
                        RefreshSettingWorkspaces();
                        AcceptChanges();
                        this.TitleAudioSetting = GetTitle(Path.GetFileName(Path.GetDirectoryName(path)));
                        CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                    }
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        #endregion // DownloadCommand

        #region UploadCommand

        public ICommand UploadCommand
        {
            get
            {
                if (uploadCommand == null)
                {
                    uploadCommand = new DelegateCommand(param => OnUploadCommand(), param => !IsRemoteMode);
                }
                return uploadCommand;
            }
        }

        private void OnUploadCommand()
        {
            try
            {
                if (Authentication.CheckUserNameToAuThen())
                {
                    // An upload does not call AcceptChanges, so edits still count as unsaved
                    // afterwards.
                    Result result = this.AudioSetting.UploadSetting();
                    if (result == Result.SUCCESS)
                    {
                        CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                    }
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        #endregion // UploadCommand

        #region SaveCSVCommand

        public ICommand SaveCSVCommand
        {
            get
            {
                if (saveCSVCommand == null)
                {
                    // Has no CanExecute condition, so export works in either mode.
                    saveCSVCommand = new DelegateCommand(param => OnSaveCSVCommand());
                }
                return saveCSVCommand;
            }
        }

        private void OnSaveCSVCommand()
        {
            try
            {
                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.Filter = "File CSV|*.csv";
                dlg.ShowDialog();

                // The dialog result is not checked. A cancelled dialog leaves FileName empty,
                // which this test catches.
                if (!string.IsNullOrEmpty(dlg.FileName))
                {
                    // When SaveCSV returns false, no message is shown.
                    if (this.AudioSetting.SaveCSV(dlg.FileName))
                    {
                        CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                    }
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        #endregion // SaveCSVCommand

        #region Remote mode

        /// <summary>
        /// Enters the remote mode (the SD messages of the unit are read and edited one by one on the unit) or leaves it.
        /// </summary>
        public ICommand RemoteModeCommand
        {
            get
            {
                if (remoteModeCommand == null)
                {
                    remoteModeCommand = new DelegateCommand(param => OnRemoteModeCommand());
                }
                return remoteModeCommand;
            }
        }

        private void OnRemoteModeCommand()
        {
            try
            {
                if (IsRemoteMode)
                {
                    // Leaving remote mode only rebuilds the tabs in normal mode. Nothing is
                    // reloaded and no confirmation is asked.
                    IsRemoteMode = false;
                    RefreshSettingWorkspaces();
                    return;
                }

                // Reuses the download confirmation text, because entering remote mode replaces the
                // current setting just as a download does.
                if (IsChanged && CustomMessageBox.ShowDialog(Resources.ConfirmDownload, Resources.TitleMsgWarning
                    , WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning) != WELVINIAMessageBoxResult.Yes)
                {
                    return;
                }

                if (Authentication.CheckUserNameToAuThen())
                {
                    this.AudioSetting.DownloadRemoteSetting();
                    // Remote mode is entered only when both results of DownloadRemoteSetting are
                    // present; otherwise nothing changes and no message is shown.
                    if (this.AudioSetting.RemoteModeAudioSetting != null && this.AudioSetting.RemoteAudioSourceInforListSetting != null)
                    {
                        // Replacing the inner audiosetting also moves change tracking to the
                        // unit's copy, because IsChanged and AcceptChanges read this field.
                        this.AudioSetting.audiosetting = this.AudioSetting.RemoteModeAudioSetting;
                        // Set before RefreshSettingWorkspaces so that tab 1 is built for remote
                        // mode.
                        IsRemoteMode = true;
                        RefreshSettingWorkspaces();
                        AcceptChanges();
                    }
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        /// <summary>
        /// In remote mode: deletes the sources cleared here from the unit and writes the audio setting to the unit.
        /// </summary>
        public ICommand ReflectCommand
        {
            get
            {
                if (reflectCommand == null)
                {
                    // Enabled only in remote mode, the opposite of the file and transfer commands.
                    reflectCommand = new DelegateCommand(param => OnReflectCommand(), param => IsRemoteMode);
                }
                return reflectCommand;
            }
        }

        private void OnReflectCommand()
        {
            try
            {
                // When ReflectSetting returns false, the edits stay marked as changed and no
                // message is shown.
                if (this.AudioSetting.ReflectSetting())
                {
                    AcceptChanges();
                    CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        #endregion // Remote mode

        private string GetTitle(string fileName)
        {
            // A PT330 uses the 330 screen-name resource. The result has the form "<device name> -
            // <screen> - <fileName>".
            string screen = (device is DevicePT330) ? Resources.ButtonAudioSetting330 : Resources.ButtonAudioSetting;
            return string.Format("{0} - {1} - {2}", device.Name, screen, fileName);
        }

        #region IChangeTracking

        public void AcceptChanges()
        {
            // Works on whichever object audiosetting holds at the time, so after the switch to
            // remote mode it marks the unit's copy as unchanged.
            this.AudioSetting.audiosetting.AcceptChanges();
        }

        public bool IsChanged
        {
            get { return this.AudioSetting.audiosetting.IsChanged; }
        }

        #endregion // IChangeTracking
    }
}
