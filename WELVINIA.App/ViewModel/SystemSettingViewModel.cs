/*
 * Edits a device's system setting and moves it between local files, CSV export and the network.
 * Each operation runs from a cached command. Load, Save and CSV export run on a worker STA thread
 * while a modal progress dialog blocks the UI thread. Download and Upload, which both go through a
 * network handler for errors, and the audio and program imports run directly on the UI thread. The
 * shared fields newThread and showprogress always refer to the most recent background operation,
 * and cancelling acts on that one. Change tracking is delegated to the model. After a file or
 * network operation succeeds, AcceptChanges resets IsChanged, and IsChanged decides whether a
 * confirmation prompt appears before the current data is replaced.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using WELVINIA.App.Model;
using WELVINIA.App.Utilities;
using WELVINIA.App.View;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Exception;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.App.ViewModel;
using System.ComponentModel;
using System.IO;
using Application = System.Windows.Application;
using InvalidDataException = WELVINIA.Framework.Domain.Exception.InvalidDataException;
using Result = WELVINIA.Infrastructure.Utilities.Network.Result;

namespace WELVINIA.App.ViewModel
{
    public class SystemSettingViewModel : ViewModelBase, IChangeTracking
    {
        private Device device;
        private ShowProgress showprogress;
        private Thread newThread;
        private string titleSettingSystem;

        private WELVINIASystemSettingModel systemSetting;

        private Dictionary<byte, string> timeAdjustMethods;
        private Dictionary<byte, string> scheduleStartModes;

        private int heightForm;

        /// <summary>
        /// AcceptChanges runs last so that building the model and filling the lookup dictionaries
        /// does not leave IsChanged true. Otherwise the first load, upload or download would ask
        /// the user to confirm discarding changes that were never made. The form is 450 high for a
        /// DeviceDP320 and 768 for any other device.
        /// </summary>
        public SystemSettingViewModel(Device device)
        {
            this.device = device;
            SystemSetting = WELVINIASystemSettingModelFactory.CreateSystemSettingModel(device);
            GeneralTimeAdjustMethod();
            GeneralScheduleStartMode();
            HeightForm = device is DeviceDP320 ? 450 : 768;
            SystemSetting.WELVINIASystemSetting.AcceptChanges();
        }

        public override string Icon
        {
            get
            {
                return ApplicationIcon.GetApplicationIcon();
            }
        }

        public string TitleSettingSystem
        {
            set
            {
                SetProperty(ref titleSettingSystem, value);
            }
            // With no title set yet, the title is the device name plus the new-file label. After a
            // successful load, save, upload or download, it is replaced with the device name and
            // the file name without its directory.
            get
            {
                if (string.IsNullOrEmpty(titleSettingSystem))
                    return string.Format(Framework.Resources.Properties.Resources.TitleNewSettingSystem, device.Name, Framework.Resources.Properties.Resources.TitleNewFile);
                else
                    return titleSettingSystem;
            }

        }

        public string LoadAudioButtonTitle
        {
            // A DevicePT330 gets its own button caption; every other device uses the general one.
            get
            {
                if (this.device is DevicePT330)
                    return Framework.Resources.Properties.Resources.ButtonLoadAudioSetting330;
                else
                    return Framework.Resources.Properties.Resources.ButtonLoadAudioSetting;
            }

        }

        public WELVINIASystemSettingModel SystemSetting
        {
            set
            {
                SetProperty(ref systemSetting, value);
            }
            get
            {
                return systemSetting;
            }
        }

        public Dictionary<byte, string> TimeAdjustMethods
        {
            set
            {
                SetProperty(ref timeAdjustMethods, value);
            }
            get
            {
                return timeAdjustMethods;
            }
        }

        public Dictionary<byte, string> ScheduleStartModes
        {
            set
            {
                SetProperty(ref scheduleStartModes, value);
            }
            get
            {
                return scheduleStartModes;
            }
        }

        /// <summary>
        /// The byte keys are the values stored in the setting, and the values are the localized
        /// labels shown for them. Adding a key twice would make Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        private void GeneralTimeAdjustMethod()
        {
            this.TimeAdjustMethods = new Dictionary<byte, string>();
            this.TimeAdjustMethods.Add(0X00, Framework.Resources.Properties.Resources.None);
            this.TimeAdjustMethods.Add(0X04, Framework.Resources.Properties.Resources.InputVoiceSignal);
            this.TimeAdjustMethods.Add(0X03, Framework.Resources.Properties.Resources.NTP);
            this.TimeAdjustMethods.Add(0X02, Framework.Resources.Properties.Resources.MakeContactInput);
            this.TimeAdjustMethods.Add(0X01, Framework.Resources.Properties.Resources.MasterClock);
        }

        /// <summary>
        /// The byte keys map to the labels shown to the user; unlike the time-adjust labels, these
        /// labels are fixed strings and are not localized.
        /// </summary>
        private void GeneralScheduleStartMode()
        {
            this.ScheduleStartModes = new Dictionary<byte, string>();
            this.ScheduleStartModes.Add(0X02, "AUTO");
            this.ScheduleStartModes.Add(0X01, "OFF");
            this.ScheduleStartModes.Add(0X00, "ON");
        }

        /// <summary>
        /// Returns false when the device is a DeviceDP320 and true for any other device, including
        /// a null one.
        /// </summary>
        public bool IsDevice320
        {
            get
            {
                if (this.device as DeviceDP320 != null)
                    return false;
                else
                    return true;
            }
        }
        /// <summary>
        /// Returns false when the device is a DevicePT330 and true for any other device, including
        /// a null one.
        /// </summary>
        public bool IsDevice330
        {
            get
            {
                if (this.device as DevicePT330 != null)
                    return false;
                else
                    return true;
            }
        }
        public int HeightForm
        {
            set
            {
                SetProperty(ref heightForm, value);
            }
            get
            {
                return heightForm;
            }
        }

        #region Behavior
        
        ICommand saveCommand;
        public ICommand SaveCommand
        {
            // The command is created on first read and cached, so every binding shares one
            // instance. The callback receives the exception passed up from the save thread and
            // shows the save-error message only when one is given.
            get { return saveCommand ?? (saveCommand = new DelegateCommand((param) => Save(action =>
            {
                if (action != null) CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeSaveFileError);
            }))); }
        }

        ICommand loadCommand;
        public ICommand LoadCommand
        {

            // The callback shows the generic load-error message for any exception raised on the
            // load thread, whatever its type.
            get { return loadCommand ?? (loadCommand = new DelegateCommand((param) => Load(action =>
            {
                if (action != null)
                    CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeLoadFileError);
            }))); }

        }

        ICommand downloadCommand;
        public ICommand DownloadCommand
        {
            get { return downloadCommand ?? (downloadCommand = new DelegateCommand((param) => OnDownload())); }
        }

        /// <summary>
        /// The order is: confirm discarding unsaved edits, choose the target file, authenticate,
        /// then download. Answering anything but Yes, cancelling the file dialog, or failing
        /// authentication ends the method without a message. Only a SUCCESS result refreshes the
        /// bindings, marks the data unchanged and retitles the view; any other result is ignored
        /// here.
        /// </summary>
        void OnDownload()
        {
            try
            {
                bool done = true;
                if (IsChanged && CustomMessageBox.ShowDialog(Framework.Resources.Properties.Resources.ConfirmDownload, Framework.Resources.Properties.Resources.TitleMsgWarning,WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning) != WELVINIAMessageBoxResult.Yes)
                    done = false;
                if (done)
                {
                    string fileName = PopupDialog.ShowSaveFile(OperationMode.SystemSettingNetwork);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        if (!Authentication.CheckUserNameToAuThen())
                            return;
                        Result data = SystemSetting.DownloadSetting(fileName);
                        if (data == Result.SUCCESS)
                        {
                            CustomMessageBox.ShowDialogInfo(Framework.Resources.Properties.Resources.MsgOperationSuccess);
                            OnPropertyChanged("SystemSetting");
                            this.AcceptChanges();
                            TitleSettingSystem = string.Format(Framework.Resources.Properties.Resources.TitleNewSettingSystem, device.Name, Path.GetFileName(fileName));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Every exception, including one from the file dialog, goes to the shared network
                // error handler.
                HandleExceptionNetwork.HandleException(exception);
            }
        }

        ICommand uploadCommand;
        public ICommand UploadCommand
        {
            get { return uploadCommand ?? (uploadCommand = new DelegateCommand((param) => OnUpload())); }
        }

        #region SaveCSVCommand

        ICommand saveCSVCommand;
        public ICommand SaveCSVCommand
        {
            get { return saveCSVCommand ?? (saveCSVCommand = new DelegateCommand((param) => OnSaveCSVCommand(action =>
            {
                if (action != null)
                    CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.OperationUnSuccess);
            }))); }
        }

        /// <summary>
        /// Exports the current setting to a user-chosen CSV file on a worker thread while a
        /// progress dialog is shown.
        /// </summary>
        void OnSaveCSVCommand(Action<Exception> action)
        {
            try
            {
                // The dialog's result is not checked; a cancelled dialog leaves FileName empty,
                // and the test below then skips the export.
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = "File CSV|*.csv";
                dlg.ShowDialog();
                
                if (!string.IsNullOrEmpty(dlg.FileName))
                {
                    showprogress = new ShowProgress();
                    showprogress.Title = Framework.Resources.Properties.Resources.TitleProgressScreenDataWrite;
                    showprogress.Content = Framework.Resources.Properties.Resources.ContentProgressScreenDataWrite;
                    showprogress.CancelHandler += new Action(showprogress_CancelHandler);
                    
                    // Window objects belong to the UI thread, so the worker closes the dialog and
                    // reports errors only through Dispatcher.Invoke. An exception is handed to the
                    // action callback, which is the SaveCSVCommand error message.
                    newThread = new Thread(() =>
                    {
                        try
                        {
                            if (SystemSetting.SaveFileCSV(dlg.FileName))
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (showprogress != null)
                                    {
                                        showprogress.Close();
                                        showprogress = null;
                                    }
                                });
                            }
                        }
                        catch (Exception e)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (showprogress != null) showprogress.Close();
                                action(e);
                            });
                        }

                    });
                    // The apartment state has to be set before Start; setting it on a running
                    // thread throws.
                    newThread.SetApartmentState(ApartmentState.STA);
                    newThread.Start();
                    // ShowDialog blocks this method but keeps pumping messages, and that pumping
                    // is what lets the worker's Dispatcher.Invoke calls run and close the dialog.
                    if (showprogress != null) showprogress.ShowDialog();
                }
            }
            catch (Exception)
            {
                // An exception raised while setting up stops any worker and closes the dialog
                // before the error is shown.
                showprogress_CancelHandler();
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }
        #endregion

        /// <summary>
        /// Unlike Download, this reads the chosen file into the model and marks it unchanged before
        /// authenticating. If authentication then fails, the loaded data and the new title stay in
        /// place, but nothing is uploaded. The file is read on the UI thread with no progress
        /// dialog.
        /// </summary>
        void OnUpload()
        {
            try
            {
                bool done = true;
                if (IsChanged && CustomMessageBox.ShowDialog(Framework.Resources.Properties.Resources.ConfirmUpload, Framework.Resources.Properties.Resources.TitleMsgWarning,WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning) != WELVINIAMessageBoxResult.Yes)
                    done = false;

                if (done)
                {
                    string fileName = PopupDialog.ShowLoadFile(OperationMode.SystemSettingNetwork);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        SystemSetting.Load(fileName);
                        OnPropertyChanged("SystemSetting");
                        this.AcceptChanges();
                        TitleSettingSystem = string.Format(Framework.Resources.Properties.Resources.TitleNewSettingSystem, device.Name, Path.GetFileName(fileName));
                        if (!Authentication.CheckUserNameToAuThen())
                            return;
                        Result data = SystemSetting.UploadSetting(fileName);
                        if (data == Result.SUCCESS)
                        {
                            CustomMessageBox.ShowDialogInfo(Framework.Resources.Properties.Resources.MsgOperationSuccess);      
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The three format exceptions share one invalid-format message; anything else goes
                // to the network error handler.
                if (e is InvalidDataException || e is InvalidChecksumException || e is InvalidUnitTypeException)
                    CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeInvalidFormatNew);
                else
                    HandleExceptionNetwork.HandleException(e);
            }
        }

        /// <summary>
        /// Reads a setting file on a worker thread behind a progress dialog, after confirming that
        /// unsaved edits may be discarded.
        /// </summary>
        void Load(Action<Exception> action)
        {
            try
            {
                bool done = true;
                if (IsChanged && CustomMessageBox.ShowDialog(Framework.Resources.Properties.Resources.ConfirmLoad, Framework.Resources.Properties.Resources.TitleMsgWarning,WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning) != WELVINIAMessageBoxResult.Yes)
                    done = false;
                if (done)
                {
                    string path = PopupDialog.ShowLoadFile(OperationMode.SystemSetting);
                    if (!string.IsNullOrEmpty(path))
                    {
                        showprogress = new ShowProgress();
                        showprogress.Title = Framework.Resources.Properties.Resources.TitleProgressScreenDataRead;
                        showprogress.Content = Framework.Resources.Properties.Resources.ContentProgressScreenDataRead;
                        showprogress.CancelHandler += new Action(showprogress_CancelHandler);
                        
                        newThread = new Thread(() =>
                        {
                            try
                            {
                                // The bindings are refreshed, the data marked unchanged and the
                                // title updated only when Load returns true, and all of it runs on
                                // the UI thread.
                                if(SystemSetting.Load(path))
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        if (showprogress != null)
                                        {
                                            showprogress.Close();
                                            showprogress = null;
                                        }
                                        OnPropertyChanged("SystemSetting");
                                        this.AcceptChanges();
                                        TitleSettingSystem = string.Format(Framework.Resources.Properties.Resources.TitleNewSettingSystem, device.Name, Path.GetFileName(path));
                                    });
                                }
                            }
                            catch (Exception e)
                            {
                                // Exceptions from the worker thread reach the callback, which
                                // shows the generic load-error message. The format-specific
                                // messages below apply only to exceptions raised on the calling
                                // thread.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    if (showprogress != null) showprogress.Close();
                                    action(e);
                                });
                            }

                        });
                        newThread.SetApartmentState(ApartmentState.STA);
                        newThread.Start();
                        if (showprogress != null) showprogress.ShowDialog();
                    }
                }
            }
            catch (Exception e)
            {
                showprogress_CancelHandler();
                if (e is InvalidDataException || e is InvalidChecksumException || e is InvalidUnitTypeException)
                    CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeInvalidFormatNew);
                else
                    CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeLoadFileError);
            }
        }

        /// <summary>
        /// Runs when the progress dialog is cancelled and from the setup catch blocks. It aborts
        /// the most recent worker, waits for it to end, and closes and clears the dialog. Both
        /// fields may be null or may belong to an earlier operation.
        /// </summary>
        void showprogress_CancelHandler()
        {
            if (newThread != null)
            {
                newThread.Abort();
                newThread.Join();
                newThread.DisableComObjectEagerCleanup();
            }
            if (showprogress != null)
            {
                showprogress.Close();
                showprogress = null;
            }
        }


        /// <summary>
        /// Writes the setting to a chosen file on a worker thread; unlike Load, it asks no
        /// confirmation first.
        /// </summary>
        void Save(Action<Exception> action)
        {
            try
            {
                string path = PopupDialog.ShowSaveFile(OperationMode.SystemSetting);
                if (!string.IsNullOrEmpty(path))
                {
                    showprogress = new ShowProgress();
                    showprogress.Title = Framework.Resources.Properties.Resources.TitleProgressScreenDataWrite;
                    showprogress.Content = Framework.Resources.Properties.Resources.ContentProgressScreenDataWrite;
                    showprogress.CancelHandler += new Action(showprogress_CancelHandler);
                    
                    newThread = new Thread(() =>
                    {
                        try
                        {
                            // On success the dialog is closed and cleared before the message, the
                            // change-tracking reset and the retitle. A false result is treated as
                            // a missing write permission.
                            if (SystemSetting.Save(path))
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        if (showprogress != null)
                                        {
                                            showprogress.Close();
                                            showprogress = null;
                                        }
                                        CustomMessageBox.ShowDialogInfo(Framework.Resources.Properties.Resources.MsgOperationSuccess);
                                        this.AcceptChanges();
                                        TitleSettingSystem = string.Format(Framework.Resources.Properties.Resources.TitleNewSettingSystem, device.Name, Path.GetFileName(path));
                                    });
                            }
                            else
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeFileNoPermissionWrite);
                                });
                            }
                        }
                        catch (Exception e)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                           {
                               if (showprogress != null) showprogress.Close();
                               action(e);
                           });
                        }
                        finally
                        {
                            // This finally block is what closes the dialog when Save returns
                            // false, since that branch only shows the error. On success the field
                            // has already been cleared, so the null check skips the close.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (showprogress != null) showprogress.Close();
                            });
                            
                        }
                    });
                    newThread.SetApartmentState(ApartmentState.STA);
                    newThread.Start();
                    if (showprogress != null) showprogress.ShowDialog();
                }
            }
            catch (Exception)
            {
                showprogress_CancelHandler();
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeSaveFileError);
            }
        }
        #endregion

        #region LoadAudioCommand
        ICommand loadaudioCommand;
        public ICommand LoadaudioCommand
        {
            get { return loadaudioCommand ?? (loadaudioCommand = new DelegateCommand((param) => OnLoadaudioCommand())); }
        }

        /// <summary>
        /// Imports audio settings from a file into the current model on the UI thread and refreshes
        /// the bindings; any exception shows the load-error message.
        /// </summary>
        void OnLoadaudioCommand()
        {
            try
            {
                string fileName = PopupDialog.ShowLoadFile(OperationMode.AudioSetting);
                if (!string.IsNullOrEmpty(fileName))
                {
                    SystemSetting.LoadAudio(fileName);
                    OnPropertyChanged("SystemSetting");
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeLoadFileError);
            }
        }

        #endregion

        #region LoadProgramCommand
        ICommand loadprogramCommand;
        public ICommand LoadprogramCommand
        {
            get { return loadprogramCommand ?? (loadprogramCommand = new DelegateCommand((param) => OnLoadprogramCommand())); }
        }

        /// <summary>
        /// Imports programs from a file into the current model on the UI thread, like the audio
        /// import, and shows the load-error message on any exception.
        /// </summary>
        void OnLoadprogramCommand()
        {
            try
            {
                string fileName = PopupDialog.ShowLoadFile(OperationMode.Programs);
                if (!string.IsNullOrEmpty(fileName))
                {
                    SystemSetting.LoadProgram(fileName);
                    OnPropertyChanged("SystemSetting");
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Framework.Resources.Properties.Resources.ErrorCodeLoadFileError);
            }
        }

        #endregion



        /// <summary>
        /// Together with IsChanged, this implements IChangeTracking by forwarding to the model's
        /// WELVINIASystemSetting, so the model is the only source of the changed state.
        /// </summary>
        public void AcceptChanges()
        {
            SystemSetting.WELVINIASystemSetting.AcceptChanges();
        }

        public bool IsChanged
        {
            get { return SystemSetting.WELVINIASystemSetting.IsChanged; }
        }
    }
}
