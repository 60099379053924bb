/*
 * Sends remote-control commands to the device and keeps the device's reported state in bindable
 * properties. Each command method opens a new authenticated session and queues its command, then a
 * status request, then a volume response. After an OK result it copies the status and the volume
 * data from the last two transactions into ProgramExecutionStatusSetting and
 * VolumeDownloadSetting. LoadData refreshes status and volume and, with AllData, also the program
 * and audio data that the device model supports. AudioSource is rebuilt on every read from the
 * current status and the downloaded AudioSettings. EditProgram downloads today's program and shows
 * it in a modal dialog on the UI thread.
 */
using System;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Exception;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Infrastructure.MVVM;
using System.Windows;
using WELVINIA.App.Utilities;
using WELVINIA.App.ViewModel;
using WELVINIA.Infrastructure.Utilities.Network;
using System.Windows.Threading;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Framework.Domain.ProgramSetting;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.App.Model.ProgramSetting;
using System.Linq;
using WELVINIA.Framework.Domain.AudioSetting;

namespace WELVINIA.App.Model
{
    public class WELVINIARemoteControlModel : BindableBase
    {
        #region Properties
        /// <summary>
        /// Created once in the constructor and shared by every session this model opens.
        /// </summary>
        private Device targetDevice;
        private WELVINIAProgramExecutionStatusSetting programExecutionStatusSetting;
        public WELVINIAProgramExecutionStatusSetting ProgramExecutionStatusSetting
        {
            set
            {
                SetProperty(ref programExecutionStatusSetting, value);
                // AudioSource has no setter and is computed from this status, so it is announced
                // as changed whenever the status is replaced, and bound views then read it again.
                OnPropertyChanged("AudioSource");
            }
            get
            {
                return programExecutionStatusSetting;
            }
        }

        private WELVINIAControlPlaybackStatusSetting controlPlaybackStatusSetting;
        public WELVINIAControlPlaybackStatusSetting ControlPlaybackStatusSetting
        {
            set
            {
                SetProperty(ref controlPlaybackStatusSetting, value);
            }
            get
            {
                return controlPlaybackStatusSetting;
            }
        }

        private WELVINIAAudioSourceInfoListSetting audioSourceInfo;
        public WELVINIAAudioSourceInfoListSetting AudioSourceInfo
        {
            set
            {
                SetProperty(ref audioSourceInfo, value);
            }
            get
            {
                return audioSourceInfo;
            }
        }

        private WELVINIAAudioSetting audioSettings;
        public WELVINIAAudioSetting AudioSettings
        {
            set
            {
                SetProperty(ref audioSettings, value);
            }
            get
            {
                return audioSettings;
            }
        }

        private AudioSource audioSource;
        public AudioSource AudioSource
        {
            get
            {
                // ProgramExecutionStatusSetting must already be assigned before this getter runs,
                // by LoadData or one of the command methods. A null status throws here. When the
                // factory returns null for the current kind, null is returned.
                audioSource = AudioSourceFactory.CreateAudioSource(this.ProgramExecutionStatusSetting.AudioSourceKind);
                if (audioSource != null)
                {
                    // The ID is converted with Convert.ToInt32, while the name lookups below
                    // convert the same value with Convert.ToInt16, so an ID outside the Int16
                    // range throws there.
                    audioSource.Id = Convert.ToInt32(this.ProgramExecutionStatusSetting.AudioSourceID);
                    // The name stays empty unless AudioSettings has been downloaded and holds a
                    // matching entry for a PRG or SDM source. Every other kind keeps the empty
                    // name.
                    audioSource.Name = "";
                    if(this.AudioSettings != null)
                    {
                        if(this.ProgramExecutionStatusSetting.AudioSourceKind == AudioKindEnum.PRG)
                        {
                            // Takes the first playlist whose IDInNo equals the ID. For example, an
                            // AudioSourceID of 5 returns the name of the first playlist with
                            // IDInNo 5, and no match falls back to an empty name.
                            audioSource.Name = this.AudioSettings.PlayLists.FirstOrDefault(p => p.IDInNo == Convert.ToInt16(this.ProgramExecutionStatusSetting.AudioSourceID))?.Name ?? "";
                        }
                        else if(this.ProgramExecutionStatusSetting.AudioSourceKind == AudioKindEnum.SDM)
                        {
                            // Looks up SD messages in the same way as playlists, by first match on
                            // IDInNo, falling back to an empty name.
                            audioSource.Name = this.AudioSettings.SDMessages.FirstOrDefault(p => p.IDInNo == Convert.ToInt16(this.ProgramExecutionStatusSetting.AudioSourceID))?.Name ?? "";
                        }
                    }
                }

                return audioSource;
            }
        }

        private WELVINIAVolumeSetting volumeSetting;
        public WELVINIAVolumeSetting VolumeSetting
        {
            set
            {
                SetProperty(ref volumeSetting, value);
            }
            get
            {
                // Creates a default setting on first read, so Execution always has a non-null
                // setting to send.
                if (volumeSetting == null)
                {
                    volumeSetting = new WELVINIAVolumeSetting();
                }
                return volumeSetting;
            }
        }

        private WELVINIAVolumeDownloadSetting volumeDownloadSetting;
        public WELVINIAVolumeDownloadSetting VolumeDownloadSetting
        {
            set
            {
                SetProperty(ref volumeDownloadSetting, value);
            }
            get
            {
                return volumeDownloadSetting;
            }
        }

        /// <summary>
        /// This plain property raises no change notice. LoadData assigns it only for PT330 and
        /// PT340 devices, and EditProgram reads it.
        /// </summary>
        public WELVINIAProgramSetting ProgramSettings { get; set; }

        private WELVINIAChangeTodayProgramSetting changeTodayProgramSetting;
        public WELVINIAChangeTodayProgramSetting ChangeTodayProgramSetting
        {
            set
            {
                SetProperty(ref changeTodayProgramSetting, value);
            }
            get
            {
                return changeTodayProgramSetting;
            }
        }
        #endregion

        #region Constructor
        public WELVINIARemoteControlModel()
        {
            targetDevice = DeviceFactory.CreateDevice();
            // Created here so ChangeProgram always has an object to send, even when the caller has
            // not filled it.
            this.ChangeTodayProgramSetting = new WELVINIAChangeTodayProgramSetting();
        }
        #endregion

        #region Publish methods
        /// <summary>
        /// Execute play method.
        /// </summary>
        public Result Play()
        {
            try
            {
                //Authentication
                #region Authentication

                WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                // Transaction order is fixed: the command is at index 0, the status at 1 and the
                // volume at 2, and the casts below depend on that order. Play and Stop send the
                // same command with the same ControlPlaybackStatusSetting, so the setting's
                // contents decide what the device does. The caller must fill the setting before
                // the call.
                session.AddTransaction(CommandPairs.WELVINIA_CHG_CHGSOUND, CommandAction.REQUEST, this.ControlPlaybackStatusSetting);
                session.AddTransaction(CommandPairs.WELVINIA_STAT_GETSTATUS, CommandAction.REQUEST);
                session.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.RESPONSE);
                //Execute transaction 
                Result result = Authentication.Authenticate(session);
                if (result == Result.OK)
                {
                    // The casts assume the status and volume transactions return these two setting
                    // types.
                    this.ProgramExecutionStatusSetting = (WELVINIAProgramExecutionStatusSetting)session.Transactions[1].OutputSetting;
                    this.VolumeDownloadSetting = (WELVINIAVolumeDownloadSetting)session.Transactions[2].OutputSetting;
                }
                else
                {
                    // On failure both properties keep their earlier values, and the caller gets
                    // the failing result.
                    return result;
                }

                #endregion

                // The property setter has already raised this notice.
                OnPropertyChanged("AudioSource");
                return Result.OK;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Execute stop method.
        /// </summary>
        public Result Stop()
        {
            try
            {
                //Authentication
                #region Authentication

                WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                // Same three transactions in the same order as Play, and the same indexes 1 and 2
                // are read.
                session.AddTransaction(CommandPairs.WELVINIA_CHG_CHGSOUND, CommandAction.REQUEST, this.ControlPlaybackStatusSetting);
                session.AddTransaction(CommandPairs.WELVINIA_STAT_GETSTATUS, CommandAction.REQUEST);
                session.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.RESPONSE);
                //Execute transaction 
                Result result = Authentication.Authenticate(session);
                if (result == Result.OK)
                {
                    this.ProgramExecutionStatusSetting = (WELVINIAProgramExecutionStatusSetting)session.Transactions[1].OutputSetting;
                    this.VolumeDownloadSetting = (WELVINIAVolumeDownloadSetting)session.Transactions[2].OutputSetting;
                }
                else
                {
                    return result;
                }

                #endregion

                return Result.OK;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Queues only the status and volume transactions, so their outputs sit at indexes 0 and 1
        /// rather than at 1 and 2 as in the command methods. A failing result is returned unchanged
        /// and the properties are left as they were.
        /// </summary>
        private Result GetStatus()
        {
            try
            {
                WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                session.AddTransaction(CommandPairs.WELVINIA_STAT_GETSTATUS, CommandAction.REQUEST);
                session.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.RESPONSE);

                Result result = Authentication.Authenticate(session);
                if (result == Result.OK)
                {
                    this.ProgramExecutionStatusSetting = (WELVINIAProgramExecutionStatusSetting)session.Transactions[0].OutputSetting;
                    this.VolumeDownloadSetting = (WELVINIAVolumeDownloadSetting)session.Transactions[1].OutputSetting;
                }

                return result;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Execute load data method.
        /// </summary>
        public Result LoadData(UpdateType updateType)
        {
            try
            {
                // Every index starts at 0. An index whose transaction is not queued stays 0 and so
                // points at the status transaction, which is why the reads below are guarded by
                // the same device checks. For example, a DP320 with AllData gives status 0, volume
                // 1, sound status 2 and sound resource 3, and its program index stays 0. A PT330
                // gives status 0, volume 1 and program 2. A PT340 gives all five, at indexes 0 to
                // 4.
                int responseCommandIndex = 0;
                int transactionExecuteResult_SoundResourceIndex = 0;
                int audioSourceInfoIndex = 0;
                int programSettingIndex = 0;

                int statusIndex = 0;
                int volumeDownloadSettingIndex = 0;

                #region Authentication
                WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                // With this flag cleared, the code below checks each transaction's ExecutionResult
                // and hands any non-zero code to HandleExceptionNetwork. The other properties are
                // still filled where their own transactions succeeded.
                session.IsThrowNetworkException = false;

                // The index is read from Count before the add, so it equals the slot the next
                // transaction will occupy.
                statusIndex = session.Transactions.Count;
                session.AddTransaction(CommandPairs.WELVINIA_STAT_GETSTATUS, CommandAction.REQUEST);
                volumeDownloadSettingIndex = session.Transactions.Count;
                session.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.RESPONSE);
                if (updateType == UpdateType.AllData)
                {
                    // DP320 devices do not queue program data, and PT330 devices do not queue the
                    // sound status or the sound resource file.
                    if (!(targetDevice is DeviceDP320))
                    {
                        programSettingIndex = session.Transactions.Count;
                        session.AddTransaction(CommandPairs.WELVINIA_FILE_PRGDATA, CommandAction.RESPONSE);
                    }
                    if ((!(targetDevice is DevicePT330)))
                    {
                        audioSourceInfoIndex = session.Transactions.Count;
                        session.AddTransaction(CommandPairs.WELVINIA_SD_WAVSTATUS, CommandAction.REQUEST);
                        responseCommandIndex = session.Transactions.Count;
                        session.AddTransaction(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE, CommandAction.RESPONSE);
                    }
                }
                //Execute transaction 
                Result result = Authentication.Authenticate(session);
                if (result == Result.OK)
                {
                    // An ExecutionResult of 0 marks success. Any other code is turned into an
                    // exception for that error and handled, and the property keeps its previous
                    // value.
                    if(session.Transactions[statusIndex].ExecutionResult == 0)
                    {
                        this.ProgramExecutionStatusSetting = (WELVINIAProgramExecutionStatusSetting)session.Transactions[statusIndex].OutputSetting;
                    }
                    else
                    {
                        HandleExceptionNetwork.HandleException(UnitNetworkIFExecptionFactory.GetExceptionOnError(session.Transactions[statusIndex].ExecutionResult));
                    }
                    
                    if(session.Transactions[volumeDownloadSettingIndex].ExecutionResult == 0)
                    {
                        this.VolumeDownloadSetting = (WELVINIAVolumeDownloadSetting)session.Transactions[volumeDownloadSettingIndex].OutputSetting;
                    }
                    else
                    {
                        HandleExceptionNetwork.HandleException(UnitNetworkIFExecptionFactory.GetExceptionOnError(session.Transactions[volumeDownloadSettingIndex].ExecutionResult));
                    }
                    
                    if (updateType == UpdateType.AllData)
                    {
                        // Stored results are taken only for PT330, DP320 and PT340. Other device
                        // kinds queue the AllData transactions, but their outputs are not assigned
                        // here.
                        if ((targetDevice is DevicePT330) && (session.Transactions[programSettingIndex].ExecutionResult == 0))
                        {
                            this.ProgramSettings = (WELVINIAProgramSetting)session.Transactions[programSettingIndex].OutputSetting;
                        }
                        // A DP320 never queued program data, so only the two audio results are
                        // read, at the indexes recorded when they were queued.
                        if ((targetDevice is DeviceDP320))
                        {
                            if(session.Transactions[responseCommandIndex].ExecutionResult == 0)
                            {
                                this.AudioSettings = (WELVINIAAudioSetting)session.Transactions[responseCommandIndex].OutputSetting; 
                            }
                            if(session.Transactions[audioSourceInfoIndex].ExecutionResult == 0)
                            {
                                this.AudioSourceInfo = (WELVINIAAudioSourceInfoListSetting)session.Transactions[audioSourceInfoIndex].OutputSetting;
                            }

                        }
                        // A PT340 queued every transaction, so all three outputs are read, each
                        // only when its own ExecutionResult is 0.
                        if ((targetDevice is DevicePT340))
                        {
                            if (session.Transactions[responseCommandIndex].ExecutionResult == 0)
                            {
                                this.AudioSettings = (WELVINIAAudioSetting)session.Transactions[responseCommandIndex].OutputSetting;
                            }
                            if (session.Transactions[audioSourceInfoIndex].ExecutionResult == 0)
                            {
                                this.AudioSourceInfo = (WELVINIAAudioSourceInfoListSetting)session.Transactions[audioSourceInfoIndex].OutputSetting;
                            }
                            if (session.Transactions[programSettingIndex].ExecutionResult == 0)
                            {
                                this.ProgramSettings = (WELVINIAProgramSetting)session.Transactions[programSettingIndex].OutputSetting;
                            }

                        }
                    }
                    return result;
                }
                else if(result == Result.EPERMIT)
                {
                    return result;

                }
                #endregion
                // Any result other than OK or EPERMIT also reaches the caller unchanged, with no
                // properties updated.
                return result;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Execute execution method.
        /// </summary>
        public Result Execution()
        {
            try
            {
               
                WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                // Sends VolumeSetting first, then reads back status and volume at indexes 1 and 2,
                // so the returned volume data reflects the values just sent.
                session.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.SEND, this.VolumeSetting);
                session.AddTransaction(CommandPairs.WELVINIA_STAT_GETSTATUS, CommandAction.REQUEST);
                session.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.RESPONSE);

                Result result = Authentication.Authenticate(session);
                if (result == Result.OK)
                {
                    this.ProgramExecutionStatusSetting = (WELVINIAProgramExecutionStatusSetting)session.Transactions[1].OutputSetting;
                    this.VolumeDownloadSetting = (WELVINIAVolumeDownloadSetting)session.Transactions[2].OutputSetting;
                }
                else if(result == Result.EPERMIT)
                {
                    return result;
                }
                return result;
            }
            catch
            {
                throw;
            }

        }


        /// <summary>
        /// Change today's program.
        /// </summary>
        public Result ChangeProgram()
        {
            try
            {
                WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                // Sends ChangeTodayProgramSetting, which the constructor creates, followed by the
                // same status and volume read-back at indexes 1 and 2.
                session.AddTransaction(CommandPairs.WELVINIA_CHG_PRGTODAYDATA, CommandAction.SEND, this.ChangeTodayProgramSetting);
                session.AddTransaction(CommandPairs.WELVINIA_STAT_GETSTATUS, CommandAction.REQUEST);
                session.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.RESPONSE);
                Result result = Authentication.Authenticate(session);
                if (result == Result.OK)
                {
                    this.ProgramExecutionStatusSetting = (WELVINIAProgramExecutionStatusSetting)session.Transactions[1].OutputSetting;
                    this.VolumeDownloadSetting = (WELVINIAVolumeDownloadSetting)session.Transactions[2].OutputSetting;
                }
                else if (result == Result.EPERMIT)
                {
                    return result;
                }
                
                return result;
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Edit program
        /// </summary>
        public void EditProgram()
        {
            try
            {
                // A separate model performs the download. When the download does not return OK, no
                // dialog opens and the caller is not told, because this method returns nothing.
                TodayProgramSettingModel model = new TodayProgramSettingModel();
                Result result = model.DownloadSetting();
                if (result == Result.OK)
                {

                    TodayProgramSettingViewModel viewModel = new TodayProgramSettingViewModel(model);
                    if (ProgramSettings != null)
                    {
                        // ProgramSettings is set only by LoadData with AllData on PT330 or PT340
                        // devices. When it is null, the timeline and the view model keep their
                        // default start time.
                        StartTimeTimelineRow.SetChangeTime(this.ProgramSettings.ProgramChangeTime);
                        viewModel.ChangeStartTime(this.ProgramSettings.ProgramChangeTime);
                    }

                    // Dispatcher.Invoke builds the window on the UI thread and waits until
                    // ShowDialog returns. A worker thread can therefore call this method, which
                    // returns only after the dialog closes.
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        View.TodayProgramSettingView view = new View.TodayProgramSettingView()
                        {
                            DataContext = viewModel
                        };
                        view.ShowDialog();
                    });
                }
            }
            catch(Exception)
            {
                throw;

            }
            
        }

        /// <summary>
        /// Change execution status.
        /// </summary>
        public Result ChangeStatus(WELVINIAControlExecutionStatusSetting param)
        {
            try
            {
                WELVINIASession session = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);

                // The caller supplies the execution-status change, queued at index 0. The
                // refreshed status and volume come back at indexes 1 and 2.
                session.AddTransaction(CommandPairs.WELVINIA_CHG_CHGPRGR, CommandAction.REQUEST, param);
                session.AddTransaction(CommandPairs.WELVINIA_STAT_GETSTATUS, CommandAction.REQUEST);
                session.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.RESPONSE);

                Result result = Authentication.Authenticate(session);
                if (result == Result.OK)
                {
                    this.ProgramExecutionStatusSetting = (WELVINIAProgramExecutionStatusSetting)session.Transactions[1].OutputSetting;
                    this.VolumeDownloadSetting = (WELVINIAVolumeDownloadSetting)session.Transactions[2].OutputSetting;
                }
                else if (result == Result.EPERMIT)
                {
                    return result;
                }
                return result;
            }
            catch
            {
                throw;
            }

        }
        #endregion
    }
}
