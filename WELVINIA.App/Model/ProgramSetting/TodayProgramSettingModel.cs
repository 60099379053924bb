/*
 * Downloads today's program setting from the device into ProgramSetting, and later sends the
 * edited setting back, each time through a new authenticated session that carries one
 * today-program file transaction. A download has to succeed before UploadSetting is called,
 * because the upload validates ProgramSetting, which stays null until a download assigns it. Both
 * calls reuse the device created in the constructor.
 */
using WELVINIA.App.Utilities;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Utilities.Network;
using System;

namespace WELVINIA.App.Model.ProgramSetting
{
    public class TodayProgramSettingModel : BindableBase, IDMRNetwork
    {
        // Device
        private Device device;
        /// <summary>
        /// Stored through SetProperty, so views bound to ProgramSetting see the downloaded object
        /// when it is assigned.
        /// </summary>
        private WELVINIATodayProgramSetting programSetting;
        public WELVINIATodayProgramSetting ProgramSetting
        {
            set
            {
                SetProperty(ref programSetting,value);
            }
            get
            {
                return programSetting;
            }
        }

        #region Constructor
        public TodayProgramSettingModel()
        {
            // Created once, so every session this model opens uses the same device and its
            // UserName and Password.
            device = DeviceFactory.CreateDevice();
        }
        #endregion
        #region IDMRNetwork members
        public Result DownloadSetting(string Path = "")
        {
            try
            {
                WELVINIASession session = new WELVINIASession(device.UserName, device.Password, device);
                // A RESPONSE transaction with no input setting asks the device for its data. It is
                // the only transaction queued, so its output is read from Transactions[0] below.
                session.AddTransaction(CommandPairs.WELVINIA_FILE_PRGTODAYDATA, CommandAction.RESPONSE, null);
                Result result = Authentication.Authenticate(session);
                if(result == Result.OK)
                {
                    // The cast assumes the output of this transaction is a today-program setting.
                    // The code that follows discards the result of Validate, so the download
                    // returns OK whatever Validate reports.
                    this.ProgramSetting = (WELVINIATodayProgramSetting)session.Transactions[0].OutputSetting;
                    this.ProgramSetting.Validate("");

                }
                else
                {
                    return result;
                }

                return Result.OK;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public Result UploadSetting(string Path = "")
        {
            try
            {
                // Only a setting whose validation code is Success opens a session. Any other code
                // skips the device entirely.
                if(this.ProgramSetting.Validate("").Code == Infrastructure.Enums.ErrorCode.Success)
                {
                    WELVINIASession session = new WELVINIASession(device.UserName, device.Password, device);
                    session.AddTransaction(CommandPairs.WELVINIA_FILE_PRGTODAYDATA, CommandAction.SEND, this.ProgramSetting);
                    Result result = Authentication.Authenticate(session);
                    return result;
                    
                }

                // ECLOSE is what the caller gets when validation fails, because no session was
                // opened.
                return Result.ECLOSE;
            }
            catch
            {
                throw;
            }
        }
        #endregion
    }
}
