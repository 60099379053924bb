/*
 * Drives a save dialog that turns a typed name, a storage location and an operation mode into a
 * full file path. The mode picks the title, description, FileNameMode and target folder; Location
 * 0 uses configured local folders and 1 the configured SD drive, matching the order of the two
 * entries built by Locations. OkCommand validates the name, appends an extension, resolves and
 * checks the path, asks before overwriting and then calls CloseForm, leaving the result in Path.
 * CloseCommand clears Name and Path before CloseForm. CloseForm must be assigned before either
 * command runs, because both invoke it without a null check.
 */
using WELVINIA.App.Utilities;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Configuration;
using WELVINIA.Infrastructure.Enums;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.Validation;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel
{
    public class SaveFileDialogViewModel : ViewModelBase
    {
        private WELVINIA.Infrastructure.Configuration.IDMRConfiguration config;
		private OperationMode mode;
		/// <summary>
		/// Created when the view model is built and read only by Title, to choose the audio title.
		/// </summary>
		private WELVINIA.Framework.Domain.Device targetDevice = DeviceFactory.CreateDevice();
		private bool isEnabled;
		private ObservableCollection<WELVINIAFolder> locations;
		private string name;
		private int location;
 		private static string executablePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        
        #region "Properties"
        public string Title
        {
            get
            {
                // A DevicePT330 target gets its own audio title; modes not listed give an empty
                // string.
                switch (this.mode)
				{
					case WELVINIA.App.Utilities.OperationMode.AudioSetting:
						if (this.targetDevice is WELVINIA.Framework.Domain.DevicePT330)
						{
							return Resources.TitleSaveDialogAudio330;
						}
                        return Resources.TitleSaveDialogAudio;
                    case WELVINIA.App.Utilities.OperationMode.Programs:
                        return Resources.TitleSaveDialogProgram;
                    case WELVINIA.App.Utilities.OperationMode.SystemSetting:
                        return Resources.TitleSaveDialogSystem;
					case WELVINIA.App.Utilities.OperationMode.SaveFileCSV:
						return Resources.TitleSaveDialogCSV;
					case WELVINIA.App.Utilities.OperationMode.ProgramsNetwork:
						return Resources.TitleSaveDialogProgram4Download;
					case WELVINIA.App.Utilities.OperationMode.SystemSettingNetwork:
						return Resources.TitleSaveDialogSystem4Download;
                    default:
                        return "";
                }
            }
        }
        public string Content
        {
            get
            {
                switch (this.mode)
				{
					case WELVINIA.App.Utilities.OperationMode.AudioSetting:
                        return Resources.DescriptionSaveDialogAudio;
                    case WELVINIA.App.Utilities.OperationMode.Programs:
                        return Resources.DescriptionSaveDialogProgram;
                    case WELVINIA.App.Utilities.OperationMode.SystemSetting:
                        return Resources.DescriptionSaveDialogSystem;
					case WELVINIA.App.Utilities.OperationMode.SaveFileCSV:
						return Resources.DescriptionSaveDialogCSV;
					case WELVINIA.App.Utilities.OperationMode.ProgramsNetwork:
						return Resources.DescriptionSaveDialogProgram4Download;
					case WELVINIA.App.Utilities.OperationMode.SystemSettingNetwork:
						return Resources.DescriptionSaveDialogSystem4Download;
                    default:
                        return "";
                }
            }
        }

		public bool IsEnabled
		{
			set
			{
				SetProperty(ref isEnabled, value, "IsEnabled");
			}
			get
			{
				return isEnabled;
			}
		}

        /// <summary>
        /// Builds a new collection on every read; index 0 is the local folder and index 1 the SD
        /// drive, which are the values Location is compared against.
        /// </summary>
        public ObservableCollection<WELVINIAFolder> Locations
		{
			get
			{
				this.locations = new ObservableCollection<WELVINIAFolder>();
				WELVINIAFolder localFolder = new WELVINIAFolder();
				localFolder.Name = Resources.TitleLocalFolder;
				localFolder.Icon = "/WELVINIA.App;component/Images/diskdrive.png";
				this.locations.Add(localFolder);
				WELVINIAFolder sdFolder = new WELVINIAFolder();
				sdFolder.Name = Resources.TitleSDDriver;
				sdFolder.Icon = "/WELVINIA.App;component/Images/sd_storage.png";
				this.locations.Add(sdFolder);
				return this.locations;
			}
		}

	    public WELVINIA.Infrastructure.FileNameMode FileNameMode { get; set; }

        public string Name
		{
			set
			{
				SetProperty(ref name, value, "Name");
			    OnPropertyChanged("IsEnableOK");
            }
			get
			{
				return name;
			}
		}

	    /// <summary>
	    /// True when name entry is disabled or Name has a non-blank character; for example, Name "
	    /// " trims to length 0 and gives false while IsEnabled is true.
	    /// </summary>
	    public bool IsEnableOK
	    {
	        get { return (!IsEnabled) || (!string.IsNullOrEmpty(Name) && Name.Trim().ToString().Length > 0); }
	    }
		/// <summary>
		/// Choosing index 1 in audio mode disables name entry and clears Name; any other choice
		/// re-enables entry and keeps Name, whose setter also refreshes IsEnableOK.
		/// </summary>
		public int Location
		{
			set
			{
				SetProperty(ref location, value, "Location");
				this.IsEnabled = !(this.mode == WELVINIA.App.Utilities.OperationMode.AudioSetting && this.location == 1);
				this.Name = this.mode == WELVINIA.App.Utilities.OperationMode.AudioSetting && this.location == 1 ? "" : this.Name;
			}
			get
			{
				return location;
			}
		}

		public string Path { get; private set; }

		public Action CloseForm { get; set; }
		#endregion

		#region "Constructor"
		public SaveFileDialogViewModel(OperationMode mode)
        {
            // Set before mode is stored, so name entry starts enabled.
            this.IsEnabled = true;
			this.mode = mode;
			this.config = new WELVINIAConfiguration();

		    // Audio uses its own file-name mode; Programs, the zero value of OperationMode and
		    // both network modes use ProgramsSetting; every other mode falls to SystemSetting.
		    switch (mode)
		    {
                    case OperationMode.AudioSetting:
                        this.FileNameMode = FileNameMode.AudioSetting;
		                break;
		        case OperationMode.Programs:
                    case 0:
                    case OperationMode.ProgramsNetwork:
                    case OperationMode.SystemSettingNetwork:
                        this.FileNameMode = FileNameMode.ProgramsSetting;
		                break;
                    default:
                        this.FileNameMode = FileNameMode.SystemSetting;
                        break;
		    }

		    OnPropertyChanged("FileNameMode");
        }
		#endregion

		#region "Command"
        private ICommand okCommand;

        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(param => OnOkCommand());
                }
                return okCommand;
            }
        }
        private void OnOkCommand()
        {
            try
            {
					// Audio mode skips name validation; other modes need a non-empty name with no
					// error from StringValidation. The result only blocks saving while IsEnabled
					// is true.
					bool valid = (this.FileNameMode == FileNameMode.AudioSetting || (!string.IsNullOrEmpty(this.name) && StringValidation.ValidateFileName(this.name).Code == ErrorCode.NoError));

					if (this.IsEnabled && !valid)
					{
						CustomMessageBox.ShowDialogWarning(Resources.ErrorCodeInvalidFileName);
						return;
					}
					string path = "";
					if (this.mode != WELVINIA.App.Utilities.OperationMode.AudioSetting)
					{
						// Appends the device's extension for this mode; a null or empty name stays
						// empty instead of becoming the bare extension.
						this.Name = this.Name != null && this.Name != "" ? this.Name + FactoryExtension.GetExtension(DeviceFactory.CreateDevice(), this.mode) : "";
					}
					else if (this.mode == WELVINIA.App.Utilities.OperationMode.AudioSetting)
					{
						// In audio mode the typed name becomes a folder holding MESSAGE plus the
						// extension, so for name "A" Name becomes "A//MESSAGE" followed by the
						// extension.
						this.Name = this.Name + "//MESSAGE" + FactoryExtension.GetExtension(DeviceFactory.CreateDevice(), this.mode);
					}

					if (this.Location == 0)
					{
						// Mode 0 and SystemSettingNetwork go to the system folder, both program
						// modes to the program folder, audio to the audio folder and CSV to the
						// system folder; a mode matching none leaves path empty.
						if (this.mode == 0 || this.mode == WELVINIA.App.Utilities.OperationMode.SystemSettingNetwork)
						{
							path = config.SystemFolder + "//" + this.Name;
						}
						else if (this.mode == WELVINIA.App.Utilities.OperationMode.Programs || this.mode == WELVINIA.App.Utilities.OperationMode.ProgramsNetwork)
						{
							path = config.ProgramFolder + "//" + this.Name;
						}
						else if (this.mode == WELVINIA.App.Utilities.OperationMode.AudioSetting)
						{
                            path = config.AudioFolder + "//" + this.Name;
						}
						else if (this.mode == WELVINIA.App.Utilities.OperationMode.SaveFileCSV)
						{
							path = config.SystemFolder + "//" + this.Name;
						}
						this.Path = path;
					}
					else if (this.Location == 1)
					{
						#region "check and get sd driver"
						// The card counts as present only when exactly one removable drive has the
						// configured SDDriver name and that root exists as a directory.
						bool flag = true;
						int count = 0;
						DriveInfo[] allDrives = DriveInfo.GetDrives();
						foreach (DriveInfo d in allDrives)
						{
                            if (d.DriveType == DriveType.Removable && d.Name == config.SDDriver)
							{
								count++;
							}
						}
						if (count == 1)
						{
                            if (!Directory.Exists(config.SDDriver))
							{
								flag = false;
							}
						}
						else
						{
							flag = false;
						}
#endregion
						// With no usable card, Name and Path are cleared and the dialog stays
						// open.
						if (!flag)
						{
							CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.SD_CardHasBeenRemovedCode_110));
							this.Path = "";
							this.Name = "";
							return;
						}
						// Non-audio files go under SDDriverPath and audio under SDDriverAudioPath;
						// audio also clears Name once the path is built.
						if (this.mode != WELVINIA.App.Utilities.OperationMode.AudioSetting)
						{
							this.Path = config.SDDriver + config.SDDriverPath + "//" + this.Name;
						}
						else
						{
							this.Path = config.SDDriver + config.SDDriverAudioPath + "//" + this.Name;
							this.Name = "";
                        }
                    }
                    string overrideMessages = "";
					// SaveFileCSV and any mode not listed keep an empty message.
					switch (this.mode)
					{
						case WELVINIA.App.Utilities.OperationMode.AudioSetting:
							overrideMessages = Resources.ConfirmFileSaveOverwriteAudio;
							break;
						case WELVINIA.App.Utilities.OperationMode.Programs:
						case WELVINIA.App.Utilities.OperationMode.ProgramsNetwork:
							overrideMessages = Resources.ConfirmFileSaveOverwriteProgram;
							break;
						case WELVINIA.App.Utilities.OperationMode.SystemSetting:
						case WELVINIA.App.Utilities.OperationMode.SystemSettingNetwork:
							overrideMessages = Resources.ConfirmFileSaveOverwriteSystem;
							break;
					}
					bool next = true;
					// Audio mode checks the target folder rather than the file: if the folder
					// exists the user must confirm, and the old file is deleted only when the
					// folder is not in use; an in-use folder shows a write-permission error and
					// keeps the dialog open.
					if (this.mode == WELVINIA.App.Utilities.OperationMode.AudioSetting)
					{
						if(Directory.Exists(System.IO.Path.GetDirectoryName(this.Path)))
						{
							var resultMB = CustomMessageBox.ShowDialog(overrideMessages, Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning);
							if (resultMB != WELVINIAMessageBoxResult.Yes)
							{
								// Declining clears Path and skips folder creation, but CloseForm
								// still runs below with Path empty.
								this.Path = "";
								next = false;
							}
							else if (!WELVINIA.Infrastructure.Utilities.FileHandler.IsDirectoryInUse(System.IO.Path.GetDirectoryName(this.Path)))
							{
								if (File.Exists(this.Path))
								{
									File.Delete(this.Path);
								}
							}
							else
							{
								this.Name = "";
								CustomMessageBox.ShowDialogError(Resources.ErrorCodeFileNoPermissionWrite);
								return;
							}
						}
					}
					else if (!string.IsNullOrEmpty(this.Path) && File.Exists(this.Path))
					{
						// Other modes prompt only when the exact target file already exists.
						var resultMB = CustomMessageBox.ShowDialog(overrideMessages, Resources.TitleMsgWarning, WELVINIAMessageBoxButton.YesNo, MessageBoxImage.Warning);
						if (resultMB != WELVINIAMessageBoxResult.Yes)
						{
							this.Path = "";
							next = false;
						}
					}
					if (next)
					{
					// An empty Path here returns without closing, so the dialog stays open.
					if (!string.IsNullOrEmpty(this.Path))
					{
						// Missing folders are created only for non-audio modes.
						if (!Directory.Exists(System.IO.Path.GetDirectoryName(this.Path)) && this.mode != WELVINIA.App.Utilities.OperationMode.AudioSetting)
						{
							Directory.CreateDirectory(System.IO.Path.GetDirectoryName(this.Path));
						}
					}
					else
					{
						this.Path = "";
						return;
					}
					}
					// Reached after a resolved path or a declined overwrite; in the second case
					// Path is empty.
					this.CloseForm();
            }
            catch (Exception e)
            {
				// Any exception first clears Name and Path; a missing directory or an over-long
				// path shows an error and keeps the dialog open, while other exceptions are
				// rethrown.
				this.Name = "";
				this.Path = "";
                if (e is DirectoryNotFoundException)
                {
					CustomMessageBox.ShowDialogError(ErrorStringFactory.GetErrorString(ErrorCode.DirectoryNotFoundCode_9));
				}
				else if (e is PathTooLongException)
				{
                    CustomMessageBox.ShowDialogError(Resources.ErrorCodeInvalidStringLength);
				}
				else
				{
					throw e;
				}
            }
        }

		private ICommand closeCommand;

		public ICommand CloseCommand
		{
			get
			{
				if (closeCommand == null)
				{
					closeCommand = new DelegateCommand(param => OnClose());
				}
				return closeCommand;
			}
		}

		/// <summary>
		/// Cancel clears the result, so Path is empty when the form closes.
		/// </summary>
		private void OnClose()
		{
			this.Name = "";
			this.Path = "";
			this.CloseForm();
		}
        #endregion
    }
}
