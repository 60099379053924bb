/*
 * Drives the top-level unit setting screen. The constructor sizes the form by device type, then
 * downloads all unit settings through WELVINIAUnitSettingModel. It reports success or failure
 * through the caller's Action<bool> before the constructor returns. On success, ShowData builds
 * one child view model per setting group. PT340 and PT330 devices get DNS and NTP tabs; other
 * devices get a unit-address tab and a DNS view model built with false. A network view model
 * gathers the DNS, DHCP, TCP and MAC data. Close requests from the download, TCP and user-info
 * children are relayed through this class's CloseUnitSettingScreen event.
 */
using WELVINIA.App.Model;
using WELVINIA.App.Utilities;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.Utilities.Network;
using System;
using System.Collections.ObjectModel;

namespace WELVINIA.App.ViewModel.UnitSetting
{
    class WELVINIAUnitSettingViewModel : ViewModelBase
    {
        #region Binding
        /// <summary>
        /// Holds the status of the last download; only OnLoadData writes it.
        /// </summary>
        private Result result;
        /// <summary>
        /// Its runtime type picks the form height and which tabs ShowData builds.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();
        public event Action CloseUnitSettingScreen;

        public override string Icon
        {
            get
            {
                return ApplicationIcon.GetApplicationIcon();
            }
        }

        private double height;

        public double HeightForm
        {
            // Private, so the height is fixed once the constructor picks it.
            private set
            {
                SetProperty<double>(ref height, value, "HeightForm");
            }
            get
            {
                return height;
            }
        }
        #endregion


        #region Constructor
        public WELVINIAUnitSettingViewModel(Action<bool> action)
        {
            // PT340 and PT330 devices get a height of 635; every other device type gets 485.
            if (targetDevice is DevicePT340 || targetDevice is DevicePT330)
            {
                HeightForm = 635;
            }
            else
            {
                HeightForm = 485;
            }
            // Must exist before OnLoadData, which calls DownloadSetting on it.
            unitSetting = new WELVINIAUnitSettingModel();
            // The callback runs synchronously here, so the caller learns the outcome before it
            // holds the new object.
            OnLoadData(action);
        }



        #endregion

        #region screeen Content
        #region screen title
        private string screenTitle;

        public string ScreenTitle
        {
            set
            {
                SetProperty<string>(ref screenTitle, value, "ScreenTitle");
            }
            get
            {
                // A null or empty title falls back to the formatted default with the device name,
                // so assigning an empty string restores the default.
                if (string.IsNullOrEmpty(screenTitle))
                {
                    return string.Format(Resources.TitleNewSettingUnit, targetDevice.Name);
                }
                return screenTitle;
            }
        }
        #endregion

        #region content


        /// <summary>
        /// ShowData replaces this field directly, which raises no change notification; the setter
        /// below does raise one.
        /// </summary>
        private ObservableCollection<WorkspaceViewModel> workspaceControls;

        #region DMRDNSSettingViewModel
        private DMRDNSSettingViewModel dnssettingvm;

        /// <summary>
        /// This and the sibling child view-model properties are plain accessors without change
        /// notification; ShowData fills their fields.
        /// </summary>
        public DMRDNSSettingViewModel DMRDNSSettingVM
        {
            get
            {
                return dnssettingvm;
            }
            set
            {
                dnssettingvm = value;
            }
        }
        #endregion

        #region DownloadSettingViewModel
        private WELVINIAEquipmentDownloadSettingViewModel downloadsettingvm;
        public WELVINIAEquipmentDownloadSettingViewModel DownloadSettingVM
        {
            get
            {
                return downloadsettingvm;
            }
            set
            {
                downloadsettingvm = value;
            }
        }
        #endregion

        #region UploadSettingVM
        private WELVINIAEquipmentUploadSettingViewModel uploadsettingvm;

        public WELVINIAEquipmentUploadSettingViewModel UploadSettingVM
        {
            get
            {
                return uploadsettingvm;
            }
            set
            {
                uploadsettingvm = value;
            }
        }


        #endregion

        #region NTPSettingVM
        private DMRNTPSettingViewModel ntpsettingvm;

        public DMRNTPSettingViewModel NTPSettingViewModel
        {
            get
            {
                return ntpsettingvm;
            }
            set
            {
                ntpsettingvm = value;
            }
        }


        #endregion
        #region TCPSettingVM
        private DMRTCPSettingViewModel tcpsettingvm;

        public DMRTCPSettingViewModel TCPSettingViewModel
        {
            get
            {
                return tcpsettingvm;
            }
            set
            {
                tcpsettingvm = value;
            }
        }
        #endregion

        #region WELVINIANetworkViewModel

        /// <summary>
        /// Has no public property; it is reached only through WorkspacesControls, as is the version
        /// view model below.
        /// </summary>
        private WELVINIANetworkViewModel networkvm;



        #endregion

        #region VersionVM
        private WELVINIAVersionUnitViewModel versionvm;
        #endregion
        #region UnitAddressSettingVM
        private WELVINIAUnitAddressSettingViewModel addresssettingvm;

        public WELVINIAUnitAddressSettingViewModel UnitAddressSettingViewModel
        {
            get
            {
                return addresssettingvm;
            }
            set
            {
                addresssettingvm = value;
            }
        }

        #endregion
        #region UserInfoSettingVM
        private WELVINIAUserInfoSettingViewModel userinfosettingvm;

        public WELVINIAUserInfoSettingViewModel UserInfoSettingViewModel
        {
            get
            {
                return userinfosettingvm;
            }
            set
            {
                userinfosettingvm = value;
            }
        }


        #endregion

        #region Scrren Function
        WELVINIAUnitSettingModel unitSetting;
        /// <summary>
        /// this function is used to load data from device such as: standard settings, network setting, version settings
        /// </summary>
        [STAThread]
        private void OnLoadData(Action<bool> action)
        {
            try
            {
                // ShowData runs before action(true), so an exception while building the tabs is
                // caught and reported as false. A non-success result reports false without a
                // message. An exception shows the error dialog first, then reports false.
                result = unitSetting.DownloadSetting("");
                if (result == Result.Success)
                {
                    ShowData();
                    action(true);
                }
                else
                {
                    action(false);
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
                action(false);
            }
        }


        private void CloseUnitSettingFromUnitSettingViewModel()
        {
            // Relays a child's close request; with no subscribers, nothing happens.
            if (CloseUnitSettingScreen != null)
            {
                CloseUnitSettingScreen();
            }
        }
        /// <summary>
        /// this function is used to display information to the user screen
        /// </summary>
        private void ShowData()
        {
            workspaceControls = new ObservableCollection<WorkspaceViewModel>();


            networkvm = new WELVINIANetworkViewModel();
            if(targetDevice is DevicePT340 || targetDevice is DevicePT330)
            {
                if(this.unitSetting.DNSSetting != null)
                {
                    // If DNSSetting is null, dnssettingvm stays null and networkvm.DNSSetting
                    // receives null below.
                    dnssettingvm = new DMRDNSSettingViewModel(this.unitSetting.DNSSetting, true);
                }
                if (this.unitSetting.NTPSetting != null)
                {
                    ntpsettingvm = new DMRNTPSettingViewModel(this.unitSetting.NTPSetting, true);
                }
                networkvm.DNSSetting = dnssettingvm;
            }
            else
            {
                if (this.unitSetting.UnitAddressSetting != null)
                {
                    addresssettingvm = new WELVINIAUnitAddressSettingViewModel(this.unitSetting.UnitAddressSetting, true);
                }
                // Unlike the other branch, this one has no null check, so the model's DNSSetting
                // is passed as it is.
                dnssettingvm = new DMRDNSSettingViewModel(this.unitSetting.DNSSetting, false);
                networkvm.DNSSetting = dnssettingvm;
            }

            if (this.unitSetting.VersionInfo != null)
            {
                versionvm = new WELVINIAVersionUnitViewModel
                {
                    VersionInfo = this.unitSetting.VersionInfo
                };
            }

            if (this.unitSetting.DownloadSettingData != null)
            {
                downloadsettingvm = new WELVINIAEquipmentDownloadSettingViewModel(this.unitSetting.DownloadSettingData);
                // The MAC address is copied once when the tabs are built; later changes in the
                // download view model are not mirrored.
                networkvm.MACAddress = downloadsettingvm.MacAddress;
                downloadsettingvm.CloseUnitSettingScreen += new Action(CloseUnitSettingFromUnitSettingViewModel);
            }

            if (this.unitSetting.TCPSetting != null)
            {
                tcpsettingvm = new DMRTCPSettingViewModel(this.unitSetting.TCPSetting);
                tcpsettingvm.CloseUnitSettingScreen += new Action(CloseUnitSettingFromUnitSettingViewModel);
            }

            // If DownloadSettingData was null, downloadsettingvm is null and the network view
            // model gets no DHCP setting.
            networkvm.DHCPSetting = downloadsettingvm;


            // Built without a null check. Its constructor reads UserID, so a null UserInfoSetting
            // throws into OnLoadData's catch and the callback reports false.
            userinfosettingvm = new WELVINIAUserInfoSettingViewModel(this.unitSetting.UserInfoSetting);
            userinfosettingvm.CloseUnitSettingScreen += new Action(CloseUnitSettingFromUnitSettingViewModel);

            networkvm.DHCPSetting = downloadsettingvm;
            networkvm.TCPSetting = tcpsettingvm;
            // networkvm is always created above, so the network tab is always first. The remaining
            // tabs follow in this order: NTP, user info, unit address, version. Each is added only
            // if it was built.
            if (networkvm != null)
            {
                workspaceControls.Add(networkvm);
            }

            if(ntpsettingvm != null)
            {
                workspaceControls.Add(ntpsettingvm);
            }

            if (userinfosettingvm != null)
            {
                workspaceControls.Add(userinfosettingvm);
            }

            

            if (addresssettingvm != null)
            {
                workspaceControls.Add(addresssettingvm);
            }

            if (versionvm != null)
            {
                workspaceControls.Add(versionvm);
            }
        }

        public ObservableCollection<WorkspaceViewModel> WorkspacesControls
        {
            get
            {
                return workspaceControls;
            }
            set
            {
                // Raises change notification, unlike the direct field assignment in ShowData.
                SetProperty(ref workspaceControls, value, "WorkspacesControls");
            }
        }
        #endregion

        #endregion

        #endregion
    }
}
