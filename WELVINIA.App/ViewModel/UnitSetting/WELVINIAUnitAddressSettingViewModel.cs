/*
 * Edits the unit address number and sends it to the device. The address must be between 1 and 9.
 * UnitAddressSettings lazily supplies the nine selectable values. The Name and UnitAddressNo
 * setters write through to the WELVINIAUnitAddressSetting given to the constructor. Upload checks
 * the range, then sends a unit-address transaction through a session authenticated with the
 * device's stored credentials. Unlike the TCP and user-info tabs, it asks for no confirmation and
 * raises no close event. The second constructor accepts a null setting and also sets tab
 * visibility.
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
using WELVINIA.Infrastructure.Validation;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel.UnitSetting
{

    class WELVINIAUnitAddressSettingViewModel : WorkspaceViewModel
    {
        #region Binding

        /// <summary>
        /// Stays null until the getter first runs or a caller assigns a dictionary.
        /// </summary>
        private Dictionary<byte, string> unitAddressSettings;

        public override string DisplayName
        {
            get
            {
                return Resources.TabNameUnitAddress;
            }
        }


        public Dictionary<byte,string> UnitAddressSettings
        {
            set
            {
                SetProperty(ref unitAddressSettings, value, "UnitAddressSettings");
            }
            get
            {
                if (unitAddressSettings == null)
                {
                    unitAddressSettings = new Dictionary<byte, string>();
                    // Builds keys 1 through 9, because i < 10 stops after 9; each value is the
                    // decimal text of its key, for example 3 maps to "3".
                    for(byte i= 1; i < 10; i++)
                    {
                        unitAddressSettings.Add(i, i.ToString());
                    }
                }
                return unitAddressSettings;
            }
        }

        private Device targetDevice = DeviceFactory.CreateDevice();
        private WELVINIAUnitAddressSetting unitaddresssetting;
        private string name;
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetProperty(ref name, value, "Name");
                // Throws if the setting object is null, which the visibility constructor allows.
                unitaddresssetting.Name = value;
            }
        }

        private byte unitAddressNo;

        public byte UnitAddressNo
        {
            get
            {
                return unitAddressNo;
            }
            set
            {
                SetProperty(ref unitAddressNo, value, "UnitAddressNo");
                // Keeps the setting object in step with the bound value, so upload can read the
                // number from the setting.
                unitaddresssetting.UnitAddressNo = value;
            }
        }


        private bool visibilityUnitAddress;

        public bool VisibilityUnitAddress
        {
            get
            {
                return visibilityUnitAddress;
            }
            set
            {
                SetProperty(ref visibilityUnitAddress, value, "VisibilityUnitAddress");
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
                // Since the value is a byte, this accepts exactly 1 to 9; 0 or anything from 10 to
                // 255 shows the InvalidNo error. If the setting is null, the read throws and the
                // catch shows the generic failure.
                if (unitaddresssetting.UnitAddressNo > 0 && unitaddresssetting.UnitAddressNo <= 9)
                {
                    Result result = Result.Fail;
                    WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                    session.AddTransaction(CommandPairs.WELVINIA_EQU_UNITADDR, CommandAction.SEND, unitaddresssetting);

                    // Only success gets feedback here; any other result returns silently.
                    result = Utilities.Authentication.Authenticate(session);

                    if (result == Result.Success)
                    {
                        CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                    }
                }
                else
                {
                    CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.InvalidNo));
                }

            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        #endregion

        #region Constructor
        public WELVINIAUnitAddressSettingViewModel(WELVINIAUnitAddressSetting unitaddresssetting)
        {
            this.unitaddresssetting = unitaddresssetting;
            // Ordered after the field assignment because the UnitAddressNo setter writes into the
            // setting object.
            UnitAddressNo = this.unitaddresssetting.UnitAddressNo;
        }

        public WELVINIAUnitAddressSettingViewModel(WELVINIAUnitAddressSetting unitaddresssetting, bool visibility)
        {
            // With a null setting, UnitAddressNo stays 0 and the setting field stays null, so a
            // later upload ends in the catch.
            if (unitaddresssetting != null)
            {
                this.unitaddresssetting = unitaddresssetting;
                UnitAddressNo = this.unitaddresssetting.UnitAddressNo;
            }
            // Visibility is set whether or not a setting was supplied.
            VisibilityUnitAddress = visibility;
        }
        #endregion
    }

}
