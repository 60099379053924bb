/*
 * Drives a remote-control screen for one device. At construction it loads data through
 * RemoteControlModel and copies the result into bindable properties. Its commands call the model's
 * play, stop, execute, edit, change-program and change-status operations and report the outcome in
 * a message box. The device created at field initialisation decides the source list, the volume
 * attenuation visibility and the form height. SelectedSource picks an audio source type, which
 * keys a lazily loaded dictionary from the timeline service to give AudioSources; choosing an
 * AudioSource writes its id into the model's execution status and enables the play button.
 */
using WELVINIA.App.Model;
using WELVINIA.App.Services;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.MVVM.Interactivity;
using WELVINIA.Infrastructure.Utilities.Network;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WELVINIA.App.Utilities;

namespace WELVINIA.App.ViewModel
{
    public class WELVINIARemoteControlViewModel : ViewModelBase
    {
        #region FIELDS

        /// <summary>
        /// Created at field initialisation, so it is already set when the constructor body runs.
        /// </summary>
        Device device = DeviceFactory.CreateDevice();
        /// <summary>
        /// Last playback command built by OnPlay or OnStop and handed to the model.
        /// </summary>
        WELVINIAControlPlaybackStatusSetting playbackStatus;

        WELVINIA.App.Services.ITimelineService service;
        string screenTitle;
        ObservableCollection<WELVINIAProgram> programs;
        /// <summary>
        /// Backing field for Program; while null, the getter searches Programs again on each read.
        /// </summary>
        public WELVINIAProgram program;
        WELVINIAProgram currentProgram;
        WELVINIARemoteControlModel remoteControlModel;
        Dictionary<Type, List<AudioSource>> audioSourceDictionary;
        Dictionary<byte, string> sources;
        byte selectedSource;
        bool isEnablePlayButton;
        AudioSource audioSource;
        Dictionary<byte, string> volumes;
        string currentVolume;
        /// <summary>
        /// Starting height; the constructor overwrites it from IsDevice320.
        /// </summary>
        double heightForm = 540;

        #endregion FIELDS

        #region INTERACTION REQUEST

        public InteractionRequest<INotification> InitInfoRequest { get; private set; }

        #endregion INTERACTION REQUEST

        #region CONSTRUCTOR

        /// <summary>
        /// The action receives false when loading fails or throws; it is never called with true.
        /// The model and service are assigned before OnLoad because it reads both, the service
        /// through AudioSources.
        /// </summary>
        public WELVINIARemoteControlViewModel(Action<bool> action)
        {
            RemoteControlModel = new WELVINIA.App.Model.WELVINIARemoteControlModel();
            service = TimelineServiceFactory.DefaultTimelineService();
            InitInfoRequest = new InteractionRequest<INotification>();
            this.OnLoad(action, UpdateType.AllData);
            // IsDevice320 is true for any device other than DeviceDP320, so those get 540 and a
            // DeviceDP320 gets 375.
            this.HeightForm = this.IsDevice320 ? 540 : 375;
        }

        #endregion CONSTRUCTOR

        #region PROPERTIES

        public override string Icon
        {
            get
            {
                return WELVINIA.App.Utilities.ApplicationIcon.GetApplicationIcon();
            }
        }
        public string ScreenTitle
        {
            set
            {
                SetProperty(ref screenTitle, value);
            }
            get
            {
                // Falls back to a resource title formatted with the device name while no title has
                // been set.
                if (string.IsNullOrEmpty(screenTitle))
                    return string.Format(Resources.TitleNewSettingRemote, device.Name);
                return screenTitle;
            }
        }

        public Visibility VisibleVolumeAttenuation
        {
            get { return device is DeviceDP320 ? Visibility.Collapsed : Visibility.Visible; }
        }
        public ObservableCollection<WELVINIAProgram> Programs
        {
            get
            {
                // Built once from the program setting builder, with a None entry of ID 0 at index
                // 0; a list set through the setter, as OnLoad does, replaces it without that
                // entry.
                if (programs == null)
                {
                    WELVINIAProgramSettingBuilder builder = new WELVINIAProgramSettingBuilder();
                    programs = new ObservableCollection<WELVINIAProgram>(WELVINIAProgramSettingBuilder.GeneratePrograms());
                    WELVINIAProgram none = new WELVINIAProgram { ID = 0, Name = Resources.None };
                    programs.Insert(0, none);
                }
                return programs;
            }
            set
            {
                SetProperty(ref programs, value);
            }
        }
        public WELVINIAProgram Program
        {
            get
            {
                // Looked up by the model's ProgramID on first read; a miss leaves it null, so the
                // next read searches again.
                if (program == null)
                    program = Programs == null ? null : Programs.FirstOrDefault(p => p.ID == this.RemoteControlModel.ChangeTodayProgramSetting.ProgramID);
                return program;
            }
            set
            {
                SetProperty(ref program, value);
                // Writes the choice back to the model, storing null as 0, the same ID as the None
                // entry.
                RemoteControlModel.ChangeTodayProgramSetting.ProgramID = program != null ? program.ID : (byte)0;
            }
        }

        public WELVINIAProgram CurrentProgram
        {
            get { return currentProgram; }
            set
            {
                SetProperty(ref currentProgram, value);
            }
        }

        public WELVINIARemoteControlModel RemoteControlModel
        {
            get { return remoteControlModel; }
            set
            {
                SetProperty(ref remoteControlModel, value);
            }
        }
        Dictionary<Type, List<AudioSource>> AudioSourceDictionary
        {
            get
            {
                // Fetched from the timeline service on first use and then kept for the life of
                // this view model.
                if (this.audioSourceDictionary == null)
                    this.audioSourceDictionary = this.service.GetAllAudioSources();

                return this.audioSourceDictionary;
            }
        }

        public Dictionary<byte, string> Sources
        {
            get
            {
                // Built once for the device ID; a device matching none of the cases gets an empty
                // dictionary. The keys are the values SelectedSource takes.
                if (sources == null)
                {
                    sources = new Dictionary<byte, string>();
                    switch (device.ID)
                    {
                        case (byte)DeviceType.DP220:
                            {
                                sources.Add(3, Resources.OriginalSource);
                                sources.Add(1, Resources.MessageSource);
                                sources.Add(2, Resources.ListSource);
                                break;
                            }
                        case (byte)DeviceType.RS350:
                            {
                                sources.Add(3, Resources.OriginalSource);
                                sources.Add(4, Resources.SimpleSD);
                                break;
                            }
                        case (byte)DeviceType.DP320:
                            {
                                sources.Add(3, Resources.OriginalSource);
                                sources.Add(1, Resources.MessageSource);
                                sources.Add(2, Resources.ListSource);
                                break;
                            }
                    }
                }
                return sources;
            }
        }

        public byte SelectedSource
        {
            get { return selectedSource; }
            set
            {
                SetProperty(ref selectedSource, value);
                // The model's execution status may not be loaded yet, so the kind is copied only
                // when it exists.
                if (this.RemoteControlModel.ProgramExecutionStatusSetting != null)
                    this.RemoteControlModel.ProgramExecutionStatusSetting.AudioSourceKind = this.selectedSource;

                // Makes the view re-read AudioSources, whose result depends on the new kind.
                OnPropertyChanged("AudioSources");
            }
        }

        Type SelectAudioSourceKind
        {
            get
            {
                // Maps the selected kind to the AudioSource subtype used as the dictionary key; an
                // unmatched value gives null.
                if (this.SelectedSource == (byte)AudioSourceType.OriginalAudioSource)
                    return typeof(OriginAudioSource);

                if (this.SelectedSource == (byte)AudioSourceType.ListAudioSource)
                    return typeof(ListAudioSource);

                if (this.SelectedSource == (byte)AudioSourceType.MessageAudioSource)
                    return typeof(MessageAudioSource);

                if (this.SelectedSource == (byte)AudioSourceType.SimpleSDAudioSource)
                    return typeof(SimpleSDAudioSource);

                return null;
            }
        }
        public List<AudioSource> AudioSources
        {
            get
            {
                if (this.SelectAudioSourceKind == null)
                    return null;

                // A plain dictionary lookup, so it throws KeyNotFoundException if the service
                // returned no list for that type.
                return this.AudioSourceDictionary[this.SelectAudioSourceKind];
            }
        }

        public bool IsEnablePlayButton
        {
            get { return isEnablePlayButton; }
            set
            {
                SetProperty(ref isEnablePlayButton, value);
            }
        }

        public AudioSource AudioSource
        {
            get { return audioSource; }
            set
            {
                SetProperty(ref audioSource, value);
                // The play button is enabled only when both the model's execution status and a
                // source exist; clearing the source disables it.
                if (this.RemoteControlModel.ProgramExecutionStatusSetting != null && audioSource != null)
                {
                    RemoteControlModel.ProgramExecutionStatusSetting.AudioSourceID = Convert.ToByte(audioSource.Id);
                    this.IsEnablePlayButton = true;
                }
                else
                    this.IsEnablePlayButton = false;
            }
        }
        public Dictionary<byte, string> Volumes
        {
            get
            {
                if (volumes == null)
                {
                    volumes = new Dictionary<byte, string>();
                    // Volumes 0 through 50 inclusive, 51 entries keyed by byte with the number as
                    // text.
                    for (int index = 0; index <= 50; index++)
                    {
                        volumes.Add(Convert.ToByte(index), index.ToString());
                    }
                }
                return volumes;
            }
        }
        public string CurrentVolume
        {
            // Set only inside this class: by OnLoad from the downloaded volume and by
            // OnExecuteCommand from the applied volume.
            private set
            {
                SetProperty(ref currentVolume, value);
            }
            get
            {
                return currentVolume;
            }
        }
        #endregion PROPERTIES

        #region COMMAND

        ICommand playCommand;
        public ICommand PlayCommand
        {
            get
            {
                // Each command is created on first read and reused afterwards.
                if (playCommand == null)
                    playCommand = new DelegateCommand(param => this.OnPlay());
                return playCommand;
            }
        }
        ICommand stopCommand;
        public ICommand StopCommand
        {
            get
            {
                if (stopCommand == null)
                    stopCommand = new DelegateCommand(param => this.OnStop());
                return stopCommand;
            }
        }
        ICommand initInfoCommand;
        public ICommand InitInfoCommand
        {
            get
            {
                if (initInfoCommand == null)
                    initInfoCommand = new DelegateCommand(param => this.OnInitInfo());
                return initInfoCommand;
            }
        }
        ICommand executeCommand;
        public ICommand ExecuteCommand
        {
            get
            {
                if (executeCommand == null)
                    executeCommand = new DelegateCommand(param => this.OnExecuteCommand());
                return executeCommand;
            }
        }
        ICommand editCommand;
        public ICommand EditCommand
        {
            get
            {
                if (editCommand == null)
                    editCommand = new DelegateCommand(param => this.OnEditCommand());
                return editCommand;
            }
        }
        ICommand changeCommand;
        public ICommand ChangeCommand
        {
            get
            {
                if (changeCommand == null)
                    changeCommand = new DelegateCommand(param => this.OnChangCommand());
                return changeCommand;
            }
        }
        ICommand changestatusCommand;
        public ICommand ChangestatusCommand
        {
            get
            {
                if (changestatusCommand == null)
                    changestatusCommand = new DelegateCommand(param => this.OnChangestatusCommand(param));
                return changestatusCommand;
            }
        }
        ICommand updateCommand;
        public ICommand UpdateCommand
        {
            get
            {
                if (updateCommand == null)
                    updateCommand = new DelegateCommand(param => this.OnUpdateCommand());
                return updateCommand;
            }
        }

        void OnUpdateCommand()
        {
            try
            {
                // OnLoad calls its action only with false, so loaded stays true only when LoadData
                // succeeded; if the load threw, OnLoad has already shown its own error.
                bool loaded = true;
                OnLoad(isLoaded => { loaded = isLoaded; }, UpdateType.StatusOnly);
                if (loaded)
                    CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }
        #endregion

        #region METHODS LOGIC
        public bool IsDevice320
        {
            get
            {
                if (!(this.device is DeviceDP320))
                    return true;

                return false;
            }
        }
        public double HeightForm
        {
            get
            {
                return heightForm;
            }

            private set
            {
                SetProperty(ref heightForm, value);
            }
        }
        void OnPlay()
        {
            try
            {
                // Copies the current kind and source into the execution status before building the
                // playback command, so the command carries the selection even when the setters
                // skipped that copy.
                RemoteControlModel.ProgramExecutionStatusSetting.AudioSourceKind = this.SelectedSource;
                if (this.AudioSource != null)
                    RemoteControlModel.ProgramExecutionStatusSetting.AudioSourceID = Convert.ToByte(AudioSource.Id);

                // PlaybackStatus 0 goes with Play here, and 1 goes with Stop in OnStop.
                playbackStatus = new WELVINIAControlPlaybackStatusSetting
                {
                    AudioSourceID = RemoteControlModel.ProgramExecutionStatusSetting.AudioSourceID,
                    AudioSourceKind = RemoteControlModel.ProgramExecutionStatusSetting.AudioSourceKind,
                    PlaybackStatus = Convert.ToByte(0)
                };
                RemoteControlModel.ControlPlaybackStatusSetting = playbackStatus;
                RemoteControlModel.Play();
            }
            catch (Exception) { }

        }
        void OnStop()
        {
            try
            {
                playbackStatus = new WELVINIAControlPlaybackStatusSetting
                {
                    AudioSourceID = 0,
                    AudioSourceKind = 0,
                    PlaybackStatus = Convert.ToByte(1)
                };
                RemoteControlModel.ControlPlaybackStatusSetting = playbackStatus;
                RemoteControlModel.Stop();
                // Marks the local execution status with the same playback value 1, so it matches
                // the stop command without another load.
                RemoteControlModel.ProgramExecutionStatusSetting.PlaybackStatus = Convert.ToByte(1);
            }
            catch (Exception) { }
        }

        void OnLoad(Action<bool> action, UpdateType updateType)
        {
            try
            {
                // updateType chooses how much the model loads: the constructor asks for AllData
                // and the update command for StatusOnly.
                Result result = RemoteControlModel.LoadData(updateType);
                if (result == Result.Success)
                {
                    // The shown volume is empty when the model has no downloaded volume setting.
                    CurrentVolume = remoteControlModel.VolumeDownloadSetting != null ? Convert.ToInt32(remoteControlModel.VolumeDownloadSetting.VolumeLevel).ToString() : "";
                    // SelectedSource must be set before AudioSource, since AudioSources is looked
                    // up from the selected kind; a stored id with no match leaves AudioSource null
                    // and the play button disabled.
                    this.SelectedSource = RemoteControlModel.ProgramExecutionStatusSetting.AudioSourceKind;
                    if(this.AudioSources!=null)
                        this.AudioSource = this.AudioSources.FirstOrDefault(p => p.Id == RemoteControlModel.ProgramExecutionStatusSetting.AudioSourceID);
                    // Programs is replaced only when the model loaded program settings; otherwise
                    // the built list with its None entry stays.
                    if (this.RemoteControlModel.ProgramSettings != null)
                        this.Programs = this.RemoteControlModel.ProgramSettings.Programs;
                }
                else
                {
                    action(false);
                }
            }
            catch
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
                action(false);
            }
        }

        void OnInitInfo()
        {
            UnitInfoViewModel unitInfo = new UnitInfoViewModel() { Title = "Unit Info" };
            // Raising the request hands the new view model to whatever the view attached to
            // InitInfoRequest.
            this.InitInfoRequest.Raise(unitInfo);
        }

        void OnExecuteCommand()
        {
            try
            {
                Result result = remoteControlModel.Execution();
                if (result == Result.Success)
                {
                    CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                    // On success the shown volume comes from VolumeSetting, not from the
                    // downloaded setting OnLoad uses; a non-success result shows nothing.
                    CurrentVolume = Convert.ToInt32(remoteControlModel.VolumeSetting.VolumeLevel).ToString();
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        void OnEditCommand()
        {
            try
            {
                remoteControlModel.EditProgram();
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        void OnChangCommand()
        {
            try
            {
                // Only a success result shows a message; other results are silent.
                Result result = remoteControlModel.ChangeProgram();
                if (result == Result.Success)
                {
                    CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        void OnChangestatusCommand(object param)
        {
            try
            {
                // The command parameter is converted to a byte; a value that cannot convert throws
                // and ends in the error dialog.
                WELVINIAControlExecutionStatusSetting controlExecutionStatus = new WELVINIAControlExecutionStatusSetting { ExecutionStatus = Convert.ToByte(param) };
                Result result = RemoteControlModel.ChangeStatus(controlExecutionStatus);
                if (result == Result.Success)
                {
                    // The local execution status is updated only after the device change reports
                    // success.
                    RemoteControlModel.ProgramExecutionStatusSetting.ExecutionStatus = Convert.ToByte(param);
                    CustomMessageBox.ShowDialogInfo(Resources.MsgOperationSuccess);
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }
        #endregion METHODS LOGIC
    }
}
