/*
 * Edits the login user ID and password stored on the unit. The Name and Passwords setters write
 * through to the WELVINIAUserInfoSetting given to the constructor. The constructor seeds the
 * backing fields directly. Upload validates both fields and asks for confirmation. It then sends a
 * user-info transaction through a session opened with the device's current credentials. On
 * success, the device's stored credentials are replaced with the new ones, so later sessions from
 * this object use them. After any confirmed attempt, CloseUnitSettingScreen is raised.
 */
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities.Network;
using WELVINIA.Infrastructure.Validation;
using System;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.UnitSetting
{
    class WELVINIAUserInfoSettingViewModel : WorkspaceViewModel
    {
        #region Binding

        public event Action CloseUnitSettingScreen;

        /// <summary>
        /// Its credentials open the upload session and are overwritten after a successful upload.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();
        private WELVINIAUserInfoSetting usersetting;
        private string name;
        public  override string DisplayName
        {
            get
            {
                return Resources.TabNameUserInfo;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetProperty(ref name, value, "Name");
                // The bound Name maps onto the setting's UserID, not onto a separate name field.
                usersetting.UserID = value;
            }
        }

        private string passwords;

        public string Passwords
        {
            get
            {
                return passwords;
            }
            set
            {
                SetProperty(ref passwords, value, "Passwords");
                // The password is held in a plain string and written straight into the setting
                // object.
                usersetting.Password = value;
            }
        }

        #endregion

        #region Command
        private ICommand uploadCommand;

        public ICommand UploadCommand
        {
            get
            {
                if (uploadCommand == null)
                {
                    uploadCommand = new DelegateCommand(param => OnUploadCommand());
                }
                return uploadCommand;
            }
        }

        private void OnUploadCommand()
        {
            try
            {
                if (Validate())
                {
                    // Confirmation is requested only after validation passes; answering No sends
                    // nothing and keeps the screen open.
                    WELVINIAMessageBoxResult isYes = CustomMessageBox.ShowDialogConfirm(Resources.ConfirmWaitForUnitNetworkInit, WELVINIAMessageBoxButton.YesNo);
                    if (isYes == WELVINIAMessageBoxResult.Yes)
                    {
                        Result result = Result.Fail;
                        WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                        session.AddTransaction(CommandPairs.WELVINIA_EQU_USERINFO, CommandAction.SEND, usersetting);

                        result = Utilities.Authentication.Authenticate(session);

                        if (result == Result.Success)
                        {
                            // Updated only after Authenticate succeeds, so the session above still
                            // ran with the old credentials.
                            targetDevice.UserName = usersetting.UserID;
                            targetDevice.Password = usersetting.Password;

                            CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                        }

                        // Raised after any confirmed upload, whether or not it succeeded.
                        if(CloseUnitSettingScreen != null)
                        {
                            CloseUnitSettingScreen();
                        }
                    }
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }
        #endregion

        #region validate 
        /// <summary>
        /// Checks the user ID first and the password only if the user ID passes. It stops at the
        /// first failure, shows a single error dialog, and returns false; it returns true only when
        /// every check returns Success.
        /// </summary>
        private bool Validate()
        {
            bool result = true;
            ValidationResult validationResult;
            // An empty or null user ID fails at once with a fresh Required_UserName result.
            if (string.IsNullOrEmpty(usersetting.UserID))
            {
                validationResult = new ValidationResult();
                validationResult.Code = ErrorCode.Required_UserName;
                result = false;
            }
            else
            {
                //check length and characters
                validationResult = StringValidation.ValidateStringLength(usersetting.UserID, 32, 4);
                if (validationResult.Code == ErrorCode.Success)
                {
                    validationResult = StringValidation.ValidateUserNameCharacters(usersetting.UserID);
                    if (validationResult.Code != ErrorCode.Success)
                    {
                        result = false;
                        // Both length and character failures are relabelled Required_UserName, so
                        // the user sees one message for either cause.
                        validationResult.Code = ErrorCode.Required_UserName;
                    }
                }
                else
                {
                    result = false;
                    validationResult.Code = ErrorCode.Required_UserName;
                }
            }


            if (!result)
            {
                CustomMessageBox.ShowDialogError(validationResult.ResultString);
                return result;
            }

            //check password
            validationResult = StringValidation.ValidateStringLength(usersetting.Password, 32, 0);
            if (validationResult.Code == ErrorCode.Success)
            {
                validationResult = StringValidation.ValidatePasswordCharacters(usersetting.Password);
                if (validationResult.Code != ErrorCode.Success)
                {
                    result = false;
                    // As with the user ID, any password failure is reported under
                    // Required_Password.
                    validationResult.Code = ErrorCode.Required_Password;
                }
            }
            else
            {
                result = false;
                validationResult.Code = ErrorCode.Required_Password;
            }

            if (!result)
            {
                CustomMessageBox.ShowDialogError(validationResult.ResultString);
                return result;
            }

            return result;
        }

        #endregion

        #region Constructor
        public WELVINIAUserInfoSettingViewModel(WELVINIAUserInfoSetting usersetting)
        {
            this.usersetting = usersetting;
            // Assigns the backing fields directly, so no notification or write-back happens. The
            // setting must not be null, because UserID is read here.
            name = usersetting.UserID;
            passwords = usersetting.Password;

        }
        #endregion
    }
}
