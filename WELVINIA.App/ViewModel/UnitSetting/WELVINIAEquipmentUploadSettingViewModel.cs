/*
 * Lets a view edit an equipment's network and name settings and upload them to it. Each property
 * setter stores the value in its own field and also writes it into the
 * WELVINIAEquipmentUploadSetting given to the constructor, so that object holds every edit made
 * through these properties. The upload command builds a session for a device from DeviceFactory,
 * adds that setting object as an upload transaction, and runs it through authentication. Success
 * or any exception is reported in a dialog.
 */
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities.Network;
using System;
using System.Windows.Input;
using WELVINIA.App.Utilities;

namespace WELVINIA.App.ViewModel.UnitSetting
{
    class WELVINIAEquipmentUploadSettingViewModel : ViewModelBase
    {
        #region Object declaration
        /// <summary>
        /// Created when the view model is created; its user name and password become the upload
        /// session's credentials.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();

        #endregion
        #region Constructor
        public WELVINIAEquipmentUploadSettingViewModel(WELVINIAEquipmentUploadSetting uploadsetting)
        {
            // The caller's object itself is kept, and the setters change it in place. The backing
            // fields are not filled from it, so the getters return default values until each
            // property is set.
            this.uploadsetting = uploadsetting;
        }
        #endregion
        #region Public properties

        /// <summary>
        /// Take the Default Gateway item
        /// </summary>
        public IPAddressBytes DefaultGateway
        {
            get
            {
                return defaultgateway;
            }
            set
            {
                defaultgateway = value;
                // Written into the upload setting so the next upload sends this value; the getter
                // reads only the local field.
                uploadsetting.DefaultGateway = value;
            }
        }
        /// <summary>
        /// Take the IPAddress item
        /// </summary>
        public IPAddressBytes IPAddress
        {
            get
            {
                return ipAddress;
            }
            set
            {
                ipAddress = value;
                uploadsetting.IPAddress = value;
            }
        }
        /// <summary>
        /// Take the SubnetMask item
        /// </summary>
        public IPAddressBytes SubnetMask
        {
            get
            {
                return subnetMask;
            }
            set
            {
                subnetMask = value;
                uploadsetting.SubnetMask = value;
            }
        }
        /// <summary>
        /// Take the DHCP setting item
        /// </summary>
        public byte DHCPSetting
        {
            get
            {
                return dhcpsetting;
            }
            set
            {
                dhcpsetting = value;
                uploadsetting.DHCPSetting = value;
            }
        }
        /// <summary>
        ///Take the default communication speed item
        /// </summary>
        public byte DefaultCommunicationSpeed
        {
            get
            {
                return defaultCommunicationSpeed;
            }
            set
            {
                defaultCommunicationSpeed = value;
                uploadsetting.DefaultCommunicationSpeed = value;
            }
        }
        /// <summary>
        /// Take the Name item
        /// </summary>
        public string Name
        {
            set
            {
                name = value;
                uploadsetting.Name = value;
            }
            get
            {
                return name;
            }
        }
        #endregion
        #region Command

        /// <summary>
        /// Takes Command to upload the setting to the equipment
        /// </summary>
        public ICommand UploadCommand
        {
            get
            {
                if (uploadCommand == null)
                {
                    // Built on first access and then reused, so every binding shares one command;
                    // the command parameter is ignored.
                    uploadCommand = new DelegateCommand((param) => OnUploadCommand());
                }
                return this.uploadCommand;
            }
        }
        #endregion
        #region PublicMethod
        /// <summary>
        /// Take upload value to equipment
        /// </summary>
        private void OnUploadCommand()
        {
            try
            {
                // Starts as NG so the success message appears only when authentication explicitly
                // returns OK.
                Result result = Result.NG;
                // Each click gets a new session, so transactions added during earlier uploads are
                // not sent again.
                WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                // The setting object is sent as it stands at click time, with whatever values the
                // setters have written into it.
                session.AddTransaction(CommandPairs.WELVINIA_EQU_SET, Framework.Network.Domain.Constant.CommandAction.Upload, uploadsetting);
                result = Utilities.Authentication.Authenticate(session);
                // A result other than OK shows no dialog at all; only a thrown exception leads to
                // the error message.
                if (result == Result.OK)
                {
                    CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                }
            }
            catch (Exception)
            {
                // Catches exceptions from creating the session, adding the transaction or
                // authenticating; the exception details are discarded.
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }

        }
        #endregion
        /// <summary>
        /// Assigned by the constructor. If null is passed in, every property setter throws
        /// NullReferenceException.
        /// </summary>
        private WELVINIAEquipmentUploadSetting uploadsetting = null;
        private IPAddressBytes defaultgateway;
        private IPAddressBytes ipAddress;
        private IPAddressBytes subnetMask;
        private byte dhcpsetting;
        private byte defaultCommunicationSpeed;
        private string name;
        private ICommand uploadCommand;
    }
}
