/*
 * Backs the log screen. Load reads a .plg file chosen by the user into WELVINIALogsModel. Download
 * pulls the setting log from the device after a user check. Export writes the model to a CSV file
 * chosen by the user. Each command is created on first use, and every failure is caught and shown
 * as a dialog instead of being passed to the caller.
 */
using WELVINIA.App.Model;
using WELVINIA.App.Utilities;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities.Network;
using WELVINIA.Infrastructure.Validation;
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel
{
    public class LogsViewModel : ViewModelBase
    {
        private WELVINIALogsModel logsModel;
        private Device targetDevice = DeviceFactory.CreateDevice();
        private string screenTitle;
        private ICommand loadCommand;
        private ICommand downloadCommand;
        private ICommand exportCommand;

        public LogsViewModel()
        {
            LogsModel = new WELVINIALogsModel();
        }

        public WELVINIA.App.Model.WELVINIALogsModel LogsModel { set => SetProperty(ref logsModel, value); get => logsModel; }

        public override string Icon
        {
            get
            {
                return ApplicationIcon.GetApplicationIcon();
            }
        }

        public string ScreenTitle
        {
            set => SetProperty(ref screenTitle, value);
            get
            {
                // While no title has been set, or it was set to empty, the title is built from a
                // resource format and the device name.
                if (string.IsNullOrEmpty(screenTitle))
                {
                    return string.Format(WELVINIA.Framework.Resources.Properties.Resources.TitleNewSettingLog, targetDevice.Name);
                }
                return screenTitle;
            }
        }

        public ICommand LoadCommand
        {
            get
            {
                if (loadCommand == null)
                {
                    loadCommand = new DelegateCommand(param => { OnLoadCommand(); });
                }

                return loadCommand;
            }
        }

        private void OnLoadCommand()
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "File PLG|*.plg";
                openFileDialog.ShowDialog();
                // The dialog's return value is not read. A cancelled dialog leaves FileName empty,
                // so nothing is loaded.
                if (!string.IsNullOrEmpty(openFileDialog.FileName))
                {
                    LogsModel.Load(openFileDialog.FileName);
                }
            }
            catch (Exception exeption)
            {
                // An ArgumentException from loading is reported as a log-read error; any other
                // exception gets the generic failure message.
                if (exeption is ArgumentException)
                {
                    CustomMessageBox.ShowDialogError(WELVINIA.Infrastructure.Validation.ErrorStringFactory.GetErrorString(ErrorCode.ReadLogFileError));
                }
                else
                {
                   
                    CustomMessageBox.ShowDialogError(WELVINIA.Framework.Resources.Properties.Resources.OperationUnSuccess);
                }
            }
        }

        public ICommand DownloadCommand
        {
            get
            {
                if (downloadCommand == null)
                {
                    downloadCommand = new DelegateCommand(paran => { OnDownloadCommand(); });
                }

                return downloadCommand;
            }
        }

        private void OnDownloadCommand()
        {
            try
            {
                // The download runs only when the user check passes, and it is passed an empty
                // string. A result other than OK shows nothing.
                if (Authentication.CheckUserNameToAuThen())
                {
                    Result result = LogsModel.DownloadSetting("");
                    if (result == Result.OK)
                    {
                        // The success message is shown through the application dispatcher, so the
                        // dialog opens on the UI thread.
                        System.Windows.Application.Current.Dispatcher.Invoke(
                                () =>
                                {
                                    CustomMessageBox.ShowDialogInfo(WELVINIA.Framework.Resources.Properties.Resources.MsgOperationSuccess);
                                });        
                    }
                }
               
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(WELVINIA.Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }

        public ICommand ExportCommand
        {
            get
            {
                if (exportCommand == null)
                {
                    exportCommand = new DelegateCommand(param => { OnExportCommand(); });
                }

                return exportCommand;
            }
        }

        private void OnExportCommand()
        {
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.Filter = "File CSV|*.csv";
                saveFileDialog.ShowDialog();
                if (!string.IsNullOrEmpty(saveFileDialog.FileName))
                {
                    LogsModel.Save(saveFileDialog.FileName);
                }
            }
            catch (Exception)
            {
                // Export failures use the plain ShowDialog rather than the error dialog used by
                // the other commands.
                CustomMessageBox.ShowDialog(WELVINIA.Framework.Resources.Properties.Resources.OperationUnSuccess);
            }
        }
    }
}
