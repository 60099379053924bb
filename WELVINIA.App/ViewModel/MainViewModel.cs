/*
 * Main menu view model that picks its background, titles and button labels from a device created
 * once by DeviceFactory, and opens every settings screen as a modal dialog. Each command hides the
 * menu through Visible, builds a view and its view model, subscribes the shared Closed handler and
 * calls ShowDialog, which blocks until the dialog closes. Closed then makes the menu visible
 * again. Dialogs whose view models can close themselves are kept in fields or captured in lambdas
 * so those callbacks can reach the window.
 */
using System.Windows;
using System.Windows.Input;
using WELVINIA.App.Utilities;
using WELVINIA.App.View;
using WELVINIA.App.View.AudioSetting;
using WELVINIA.App.View.ProgramSetting;
using WELVINIA.App.View.UnitSetting;
using WELVINIA.App.ViewModel.AudioSetting;
using WELVINIA.App.ViewModel.ProgramSetting;
using WELVINIA.App.ViewModel.UnitSetting;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Configuration;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;

namespace WELVINIA.App.ViewModel
{
    /// <summary>
    /// WELVINIA main menu View model
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Device kinds the menu can present; the constructor sets DeviceType from targetDevice,
        /// and the environment command reads DeviceType to choose the flag it passes to its view
        /// model.
        /// </summary>
        public enum OptionEnum
        {
            DP320,
            PT330,
            PT340
        }

        /// <summary>
        /// Currently open dialogs, kept so close callbacks from their view models can reach the
        /// window after the opening method has set them up.
        /// </summary>
        private NetworkSettingView networkSettingView;
        private WELVINIA.App.View.UnitSetting.UnitSettingView unitSettingView;
        private WELVINIA.App.View.RemoteControlView remoteview;

        /// <summary>
        /// Backing value for the bound main window visibility: Hidden while a dialog is open,
        /// Visible otherwise.
        /// </summary>
        private Visibility visible;
        private WindowState mainWindowState;
        private OptionEnum deviceType;

        #region Command
        /// <summary>
        /// Created at field initialisation, which runs before the constructor body, so the
        /// constructor can already derive DeviceType from it; every display property reads this
        /// same instance.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();

        public string BackgroundImage
        {
            get
            {
                // Chosen by runtime type, so any device that is neither DP320 nor PT330 falls
                // through to the PT340 image.
                if (targetDevice is DeviceDP320)
                    return "/WELVINIA.App;component/Images/BackgroundMain/bg_Launcher_DP320.png";
                else if (targetDevice is DevicePT330)
                    return "/WELVINIA.App;component/Images/BackgroundMain/bg_Launcher_PT330.png";
                else
                    return "/WELVINIA.App;component/Images/BackgroundMain/bg_Launcher_PT340.png";
            }
        }

        public override string Icon
        {
            get
            {
                return ApplicationIcon.GetApplicationIcon();
            }
        }


        public string DisplayContentName
        {
            get
            {
                // Chosen by the numeric ID rather than the type: 0 gives the PT340 text, 1 the
                // PT330 text, 2 the DP320 text, and any other ID an empty string.
                switch (targetDevice.ID)
                {
                    case 0:
                        return Resources.ContentMainPT340;
                        
                    case 1:
                        return Resources.ContentMainPT330;
                        
                    case 2:
                        return Resources.ContentMainDP320;
                        
                    default:
                        return "";
                        
                }
            }
        }

        public override string DisplayName
        {
            get
            {
                // Same ID mapping as DisplayContentName, applied to the window title: 0 gives
                // PT340, 1 gives PT330, 2 gives DP320, anything else an empty title.
                switch (targetDevice.ID)
                {
                    case 0:
                        return Resources.TitlePT340;
                        
                    case 1:
                        return Resources.TitlePT330;
                        
                    case 2:
                        return Resources.TitleDP320;
                        
                    default:
                        return "";
                        
                }
            }
        }

        public Visibility Visible
        {
            get { return visible; }
            // Private setter, so only this class's commands and the Closed handler change it;
            // SetProperty raises the change notification under the name "Visible".
            private set { SetProperty(ref visible, value, "Visible"); }
        }

        public WindowState MainWindowState
        {
            get { return mainWindowState; }
            private set { this.SetProperty(ref mainWindowState, value, "MainWindowState"); }
        }

        //determine display log button or not
        public Visibility VisibleLogButton
        {
            get
            {
                // A new configuration object is read on each get, so the result follows the
                // configuration at the time the binding evaluates. Only OperationMode "1" shows
                // the button; null, empty, "0" or any other text gives Hidden, which keeps the
                // button's layout space.
                IDMRConfiguration configuration = new WELVINIAConfiguration();
                if (!string.IsNullOrEmpty(configuration.OperationMode))
                {
                    if (configuration.OperationMode == "1")
                    {
                        return Visibility.Visible;
                    }
                    else if (configuration.OperationMode == "0")
                    {
                        return Visibility.Hidden;
                    }
                    else
                        return Visibility.Hidden;
                }
                else
                    return Visibility.Hidden;
            }
        }

        //determinde content audio setting button
        public string AudioSettingButtonName
        {
            get
            {
                // Only a PT330 device gets its own audio button label; every other device uses the
                // shared label.
                if (targetDevice is DevicePT330)
                    return Resources.ButtonAudioSetting330;
                else return Resources.ButtonAudioSetting;
            }
        }


        public bool IsDevice320
        {
            get
            {
                // Returns false only for a DP320 device; PT330, PT340 and any other device type
                // give true.
                return targetDevice is DeviceDP320 ? false : true;
            }


        }

        public OptionEnum DeviceType
        {
            get
            {
                return this.deviceType;
            }
            set
            {
                this.SetProperty(ref deviceType, value, "DeviceType");
            }
        }


        #region OpenProgramSettingCommand

        private ICommand openProgramSettingCommand;

        public ICommand OpenProgramSettingCommand
        {
            get
            {
                // Created lazily on first read and then reused, so every binding shares one
                // command instance; the command parameter is ignored.
                return openProgramSettingCommand ?? (openProgramSettingCommand =
                                                     new DelegateCommand(param => OnOpenProgramSetting()));
            }
        }

        private void OnOpenProgramSetting()
        {
            // The menu is hidden before the view model is built inside the try, so a failure there
            // reaches the catch, which shows it again.
            Visible = Visibility.Hidden;

            ProgramSettingView Maincontrol = new ProgramSettingView();
            try
            {
                Maincontrol.DataContext = new ProgramSettingViewModel();
                // Closed restores the menu when the dialog closes. ShowDialog blocks until then,
                // so this method returns only after the dialog is gone.
                Maincontrol.Closed += Closed;
                Maincontrol.ShowDialog();

            }
            catch (System.Exception)
            {
                // On failure the user gets an error dialog, the menu is shown again, and a partly
                // opened settings window is closed.
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
                Visible = Visibility.Visible;
                if (null != Maincontrol)
                {
                    Maincontrol.Close();
                }
            }

        }
        #endregion

        #region OpenAudioSettingViewCommand

        private ICommand openAudioSettingViewCommand;

        public ICommand OpenAudioSettingViewCommand
        {
            get
            {
                return openAudioSettingViewCommand ?? (openAudioSettingViewCommand =
                                                       new DelegateCommand(param => OnOpenAudioSettingView()));
            }
        }

        private void OnOpenAudioSettingView()
        {
            try
            {
                // Hiding happens inside the try, so a failure while building the view or view
                // model is caught and the menu is made visible again.
                Visible = Visibility.Hidden;

                AudioSettingMainView Maincontrol = new AudioSettingMainView();
                Maincontrol.DataContext = new AudioSettingMainViewModel();
                Maincontrol.Closed += Closed;
                Maincontrol.ShowDialog();
            }
            catch (System.Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
                Visible = Visibility.Visible;
            }


        }
        #endregion


        #region OpenSystemSettingCommand

        private ICommand openSystemSettingCommand;

        public ICommand OpenSystemSettingCommand
        {
            get
            {
                return openSystemSettingCommand ?? (openSystemSettingCommand =
                                                    new DelegateCommand(param => OpenSystemSetting()));
            }
        }

        private void OpenSystemSetting()
        {
            try
            {
                // The system settings view model gets its own fresh device from the factory, not
                // targetDevice.
                SystemSettingViewModel DataContext = new SystemSettingViewModel(DeviceFactory.CreateDevice());
                SystemSettingView MainControl = new SystemSettingView();
                MainControl.DataContext = DataContext;
                // Hiding only after both objects exist means a failure while building them leaves
                // the menu visible, so the catch only reports the error.
                Visible = Visibility.Hidden;
                MainControl.Closed += Closed;
                MainControl.ShowDialog();
            }
            catch (System.Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }
        #endregion

        #region RemoteControlCommand

        private ICommand remoteControlCommand;

        public ICommand RemoteControlCommand
        {
            get
            {
                return remoteControlCommand ?? (remoteControlCommand =
                                                new DelegateCommand(param => OpenRemoteControlCommand()));
            }
        }

        private void OpenRemoteControlCommand()
        {
            // Opens the screen only if authentication succeeds; otherwise nothing changes and the
            // menu stays visible.
            if (Authentication.CheckUserNameToAuThen())
            {
                remoteview = new RemoteControlView();
                // The remote control view model calls this with false to close the dialog and drop
                // the field reference; a true argument does nothing.
                System.Action<bool> closeAction = (bool action) =>
                {
                    if (action == false)
                    {
                        if (null != remoteview)
                            remoteview.Close();
                        remoteview = null;
                    }
                };

                WELVINIARemoteControlViewModel vm = new WELVINIARemoteControlViewModel(closeAction);

                // The window is shown only while the field still holds it, because closeAction may
                // set it to null.
                if (null != remoteview)
                {
                    remoteview.DataContext = vm;
                    Visible = Visibility.Hidden;
                    remoteview.Closed += Closed;
                    remoteview.ShowDialog();
                }
            }

        }
        #endregion


        #region OpenEnvironmentSettingCommand

        private ICommand openenvironmentSettingCommand;

        public ICommand OpenEnvironmentSettingCommand
        {
            get
            {
                return openenvironmentSettingCommand ?? (openenvironmentSettingCommand =
                                                         new DelegateCommand(param => OpenenvironmentSetting()));
            }
        }

        private void OpenenvironmentSetting()
        {
            EnvironmentSettingViewModel deviceVM = null;
            var environmentView = new EnvironmentSettingView();

            // The flag passed to the view model is true for DP320 and PT340 and false for PT330.
            if (DeviceType == OptionEnum.DP320)
            {
                deviceVM = new EnvironmentSettingViewModel(true);
            }
            else if (DeviceType == OptionEnum.PT330)
            {
                deviceVM = new EnvironmentSettingViewModel(false);
            }
            else if (DeviceType == OptionEnum.PT340)
            {
                deviceVM = new EnvironmentSettingViewModel(true);
            }

            // Closing the window from the view model's Close event also raises the window's Closed
            // event, which makes the menu visible again.
            deviceVM.Close += () =>
            {
                if (null != environmentView)
                {
                    environmentView.Close();
                }

            };

            Visible = Visibility.Hidden;

            environmentView.DataContext = deviceVM;
            environmentView.Closed += Closed;
            environmentView.ShowDialog();
        }
        #endregion

        #region UnitSettingCommand

        private ICommand unitSettingCommand;

        public ICommand UnitSettingCommand
        {
            get
            {
                return unitSettingCommand ?? (unitSettingCommand =
                                              new DelegateCommand(param => OnUnitSettingCommand()));
            }
        }

        private void OnUnitSettingCommand()
        {

            if (Authentication.CheckUserNameToAuThen())
            {
                unitSettingView = new WELVINIA.App.View.UnitSetting.UnitSettingView();
                // First close path: the view model calls this with false to close the dialog and
                // clear the field.
                System.Action<bool> closeAction = (bool action) =>
                    {
                        if (action == false)
                        {
                            unitSettingView.Close();
                            unitSettingView = null;
                        }
                    };

                WELVINIAUnitSettingViewModel vm = new WELVINIAUnitSettingViewModel(closeAction);
                // Second close path: the CloseUnitSettingScreen event also closes the dialog and
                // clears the field.
                vm.CloseUnitSettingScreen += () =>
                    {
                        unitSettingView.Close();
                        unitSettingView = null;
                    };

                if (null != unitSettingView)
                {
                    Visible = Visibility.Hidden;
                    unitSettingView.DataContext = vm;
                    unitSettingView.Closed += Closed;
                    unitSettingView.ShowDialog();
                }
            }
        }
        #endregion

        #region NetworkCommand

        private ICommand networkCommand;

        public ICommand NetworkCommand
        {
            get
            {
                return networkCommand ?? (networkCommand =
                                          new DelegateCommand(param => OnNetworkSettingCommand()));
            }
        }

        private void OnNetworkSettingCommand()
        {

            networkSettingView = new NetworkSettingView();

            NetworkSettingViewModel vm = new NetworkSettingViewModel();

            networkSettingView.DataContext = vm;
            // The view model's Close event is routed to vm_Close, which closes the window held in
            // networkSettingView.
            vm.Close += vm_Close;
            Visible = Visibility.Hidden;
            networkSettingView.Closed += Closed;
            networkSettingView.ShowDialog();
        }

        /// <summary>
        /// Relies on networkSettingView still holding the dialog opened by OnNetworkSettingCommand.
        /// </summary>
        void vm_Close(object sender, System.EventArgs e)
        {
            networkSettingView.Close();
        }
        #endregion

        private ICommand logsCommand;
        #region LogsCommand

        public ICommand LogsCommand
        {
            get { return logsCommand ?? (logsCommand = new DelegateCommand(param => OnLogsCommand())); }
        }

        private void OnLogsCommand()
        {
            LogsView log = new LogsView();
            LogsViewModel vm = new LogsViewModel();
            log.DataContext = vm;
            Visible = Visibility.Hidden;
            // The opening of the log screen is written to the log file before the dialog is shown.
            Logger.WriteLogFile(MessageType.Information, this.GetType().Name, "Open log screen!");
            log.Closed += Closed;
            log.ShowDialog();
        }
        #endregion


        #endregion

        public MainViewModel()
        {
            // PT330 and PT340 devices map to their own values, and every other device type becomes
            // DP320; for example a DeviceDP320 gives OptionEnum.DP320. The menu starts visible.
            this.DeviceType = targetDevice is DevicePT330 ? OptionEnum.PT330 : targetDevice is DevicePT340 ? OptionEnum.PT340 : OptionEnum.DP320;         // Khởi tạo loại thiết bị muc đinh là DP320
            this.Visible = Visibility.Visible;
        }

        /// <summary>
        /// Shared by every dialog this class opens, so any of them closing makes the menu visible
        /// again, whatever the sender.
        /// </summary>
        private void Closed(object sender, System.EventArgs e)
        {
            Visible = Visibility.Visible;
        }

    }
}
