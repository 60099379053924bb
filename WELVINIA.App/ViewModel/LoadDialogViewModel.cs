/*
 * Builds the tree of storage places shown in a dialog that picks a file to load, with its title,
 * text and tree contents chosen by the operation mode. The constructor stores the mode, creates
 * the configuration and fills TreeNodes. The view binds the selection back through
 * SelectedTreeView, and OK is enabled only while the selected node is at Lever 1. OK copies the
 * node's path into Path, checks that the file exists for two device kinds and then calls
 * CloseForm. Cancel clears Path and the selection before calling CloseForm, so the caller must
 * assign CloseForm before either command can run.
 */
using WELVINIA.App.Utilities;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Configuration;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Validation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Input;

namespace WELVINIA.App.ViewModel
{
    /// <summary>
    /// Path holds the outcome after the dialog closes: a file or folder path after OK, or null
    /// after Cancel.
    /// </summary>
    public class LoadDialogViewModel : ViewModelBase
    {
        private WELVINIAFolder welviniaFolder = new WELVINIAFolder();
        private IDMRConfiguration config;
        private OperationMode mode;
        private List<WELVINIAFolder> treeNodes;
        private object selectedTreeView;
        private string path;
        /// <summary>
        /// Created once per dialog and used for the PT330 checks in Title, Content and
        /// LoadTreeView; Path and OnOkCommand ask DeviceFactory for a new device on each call.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();
        private ICommand okCommand;

        private ICommand cancelCommand;

        public string Title
        {
            // AudioSetting is the only mode whose text depends on the device: PT330 gets its own
            // resource string. Any mode not listed, such as a value added later, gives an empty
            // title.
            get
            {
                switch (mode)
                {
                    case OperationMode.AudioSetting:
                        if (targetDevice is DevicePT330)
                        {
                            return WELVINIA.Framework.Resources.Properties.Resources.TitleLoadDialogAudio330;
                        }
                        else
                        {
                            return WELVINIA.Framework.Resources.Properties.Resources.TitleLoadDialogAudio;
                        }
                    case OperationMode.Programs:
                        return WELVINIA.Framework.Resources.Properties.Resources.TitleLoadDialogProgram;
                    case OperationMode.SystemSetting:
                        return WELVINIA.Framework.Resources.Properties.Resources.TitleLoadDialogSystem;
                    case OperationMode.SaveFileCSV:
                        return WELVINIA.Framework.Resources.Properties.Resources.TitleLoadDialogCSV;
                    case OperationMode.ProgramsNetwork:
                        return WELVINIA.Framework.Resources.Properties.Resources.TitleLoadDialogProgram4Upload;
                    case OperationMode.SystemSettingNetwork:
                        return WELVINIA.Framework.Resources.Properties.Resources.TitleLoadDialogSystem4Upload;
                    default:
                        return string.Empty;
                }
            }
        }

        public string Content
        {
            // Uses the same mode and device branches as Title, but reads the matching description
            // resources; unlisted modes give an empty string.
            get
            {
                switch (mode)
                {
                    case OperationMode.AudioSetting:
                        if (targetDevice is DevicePT330)
                        {
                            return WELVINIA.Framework.Resources.Properties.Resources.DescriptionLoadDialogAudio330;
                        }
                        else
                        {
                            return WELVINIA.Framework.Resources.Properties.Resources.DescriptionLoadDialogAudio;
                        }
                    case OperationMode.Programs:
                        return WELVINIA.Framework.Resources.Properties.Resources.DescriptionLoadDialogProgram;
                    case OperationMode.SystemSetting:
                        return WELVINIA.Framework.Resources.Properties.Resources.DescriptionLoadDialogSystem;
                    case OperationMode.SaveFileCSV:
                        return WELVINIA.Framework.Resources.Properties.Resources.DescriptionLoadDialogCSV;
                    case OperationMode.ProgramsNetwork:
                        return WELVINIA.Framework.Resources.Properties.Resources.DescriptionLoadDialogProgram4Upload;
                    case OperationMode.SystemSettingNetwork:
                        return WELVINIA.Framework.Resources.Properties.Resources.DescriptionLoadDialogSystem4Upload;
                    default:
                        return string.Empty;
                }
            }
        }


        public List<WELVINIAFolder> TreeNodes
        {
            get => treeNodes;
            set => SetProperty(ref treeNodes, value);
        }

        public object SelectedTreeView
        {
            // Raising the change for IsEnableButtonOK after each new selection makes the view
            // re-read it, so the OK button follows the tree selection.
            set
            {
                SetProperty(ref selectedTreeView, value);
                OnPropertyChanged("IsEnableButtonOK");
            }
            get => selectedTreeView;
        }

        public string Path
        {
            get
            {
                return path;
            }

            // In AudioSetting mode a non-null value gets "//MESSAGE" plus the device's audio
            // extension appended. For example, setting "X" stores "X//MESSAGE" followed by that
            // extension, so reading Path back does not give the value that was set. Null is stored
            // unchanged, which Cancel relies on.
            set
            {
                path = value;
                if (path != null && mode == OperationMode.AudioSetting)
                {
                    path = path + "//MESSAGE" + FactoryExtension.GetExtension(DeviceFactory.CreateDevice(), mode);
                }
            }
        }

        public bool IsEnableButtonOK
        {
            // Only nodes at Lever 1 can be confirmed. In audio mode these are the SD entry that
            // reports data on the card; the Lever 0 roots never enable OK.
            get
            {
                if (SelectedTreeView == null || (SelectedTreeView as WELVINIAFolder).Lever != 1)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Load dialog view model
        /// </summary>
        /// <param name="mode">The mode.</param>
        public LoadDialogViewModel(OperationMode mode)
        {
            this.mode = mode;
            config = new WELVINIAConfiguration();
            LoadTreeView(mode);
        }

        public Action CloseForm { get; set; }

        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    okCommand = new DelegateCommand(param => { OnOkCommand(); });
                }

                return okCommand;
            }
        }

        private void OnOkCommand()
        {
            // A new device is read here rather than using targetDevice; only DP320 and PT340 get
            // the file-existence check below.
            Device device = DeviceFactory.CreateDevice();
            // A Lever 0 node is a storage root, not a file, so OK warns and keeps the dialog open.
            if ((SelectedTreeView as WELVINIAFolder).Lever == 0)
            {
                CustomMessageBox.ShowDialogWarning(WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeInvalidFileName);
                return;
            }

            // Assigning through the Path setter adds the audio suffix in AudioSetting mode before
            // the existence check, so File.Exists tests the suffixed path.
            Path = SelectedTreeView != null ? (SelectedTreeView as WELVINIAFolderItem).Path : "";
            if (device is DeviceDP320 || device is DevicePT340)
            {
                if (!string.IsNullOrEmpty(Path))
                {
                    // An empty Path skips the check and closes the dialog. A missing file shows a
                    // warning chosen by mode and leaves the dialog open; modes without a case,
                    // such as SaveFileCSV, show an empty message.
                    if (!File.Exists(Path))
                    {
                        string messageLog = "";
                        switch (mode)
                        {
                            case OperationMode.Programs:
                            case OperationMode.ProgramsNetwork:
                                messageLog = WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeInvalidProgramFilePath;
                                break;
                            case OperationMode.AudioSetting:
                                messageLog = WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeInvalidAudioFilePath;
                                break;
                            case OperationMode.SystemSetting:
                            case OperationMode.SystemSettingNetwork:
                                messageLog = WELVINIA.Framework.Resources.Properties.Resources.ErrorCodeInvalidSystemFilePath;
                                break;
                        }
                        CustomMessageBox.ShowDialogWarning(messageLog);
                        return;
                    }
                }
            }
            CloseForm();
        }

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new DelegateCommand(param => { OnCancelCommand(); });
                }

                return cancelCommand;
            }
        }

        private void OnCancelCommand()
        {
            // Clearing both values tells the caller that nothing was chosen; setting the selection
            // to null also turns OK off again.
            Path = null;
            SelectedTreeView = null;
            CloseForm();
        }

        private void LoadTreeView(OperationMode mode)
        {
            // The list is replaced before any branch runs, so a mode with no branch below ends
            // with an empty tree.
            TreeNodes = new List<WELVINIAFolder>();
            if (mode == OperationMode.AudioSetting)
            {
                // Add SD folder storage
                WELVINIAFolder sdStorageFolder = new WELVINIAFolder();
                sdStorageFolder.Name = WELVINIA.Framework.Resources.Properties.Resources.TitleSDDriver;
                sdStorageFolder.Items = new List<WELVINIAFolder>();
                sdStorageFolder.Path = config.SDDriver + config.SDDriverAudioPath;
                sdStorageFolder.Icon = "/WELVINIA.App;component/Images/sd_storage.png";

                // isExist starts true and is cleared unless exactly one removable drive has a name
                // equal to config.SDDriver and that root directory exists. With no card, or two
                // matching drives, no audio check is made.
                bool isAudio = false;
                bool isExist = true;
                int sdExists = 0;
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                foreach (DriveInfo d in allDrives)
                {
                    if (d.DriveType == DriveType.Removable && d.Name == config.SDDriver)
                    {
                        sdExists++;
                    }
                }
                if (sdExists == 1)
                {
                    if (!Directory.Exists(config.SDDriver))
                    {
                        isExist = false;
                    }
                }
                else
                {
                    isExist = false;
                }

                if (isExist)
                {
                    // PT330 counts as having audio when SD1.wav or SD2.wav exists. Other devices
                    // need Message.mrd in the same SD audio folder.
                    if (targetDevice is DevicePT330)
                    {
                        string target1 = config.SDDriver + config.SDDriverAudioPath + "\\SD1" + ".wav";
                        string target2 = config.SDDriver + config.SDDriverAudioPath + "\\SD2" + ".wav";
                        if (File.Exists(target1) || File.Exists(target2))
                        {
                            isAudio = true;
                        }
                    }
                    else
                    {
                        string target = config.SDDriver + config.SDDriverAudioPath + "\\Message.mrd";
                        if (File.Exists(target))
                        {
                            isAudio = true;
                        }
                    }
                }
                // When audio is found, one child node at Lever 1 is added. It points at the SD
                // audio folder, so selecting it enables OK.
                if (isAudio)
                {
                    sdStorageFolder.Items.Add(new WELVINIAFolder() { Name = "SDメモリーカードにデータがあります", Path = config.SDDriver + config.SDDriverAudioPath, Lever = 1, Icon = "/WELVINIA.App;component/Images/sd_storage.png" });
                }
                sdStorageFolder.Lever = 0;
                TreeNodes.Add(sdStorageFolder);

                // Add local drive storage
                WELVINIAFolder localFolder = new WELVINIAFolder();
                localFolder.Name = WELVINIA.Framework.Resources.Properties.Resources.TitleLocalFolder;
                localFolder.Path = config.AudioFolder;
                localFolder.Icon = "/WELVINIA.App;component/Images/diskdrive.png";
                localFolder.Lever = 0;
                // The local folder is filled with child folders by GetChildrentFolder for the
                // device, rather than with files by extension as in the other modes.
                localFolder.GetChildrentFolder(DeviceFactory.CreateDevice());
                TreeNodes.Add(localFolder);
            }
            if (mode == OperationMode.SystemSetting || mode == OperationMode.SystemSettingNetwork)
            {
                WELVINIAFolder sdStorageFolder;
                WELVINIAFolder localFolder;
                // The extension used to list files depends on both the device and the mode, so the
                // network and non-network variants can show different files.
                string extension = FactoryExtension.GetExtension(DeviceFactory.CreateDevice(), mode);

                sdStorageFolder = new WELVINIAFolder();
                sdStorageFolder.Items = new List<WELVINIAFolder>();
                sdStorageFolder.Path = config.SDDriver + config.SDDriverPath;
                sdStorageFolder.Icon = "/WELVINIA.App;component/Images/sd_storage.png";
                // The SD folder keeps its empty item list when the SD drive root does not exist,
                // and it is still added to the tree.
                if (Directory.Exists(config.SDDriver))
                {
                    sdStorageFolder.GetFileInFolder(extension);
                }
                sdStorageFolder.Name = WELVINIA.Framework.Resources.Properties.Resources.TitleSDDriver;

                TreeNodes.Add(sdStorageFolder);
                // Add local drive storage
                localFolder = new WELVINIAFolder();
                localFolder.Path = config.SystemFolder;
                localFolder.Name = WELVINIA.Framework.Resources.Properties.Resources.TitleLocalFolder;
                localFolder.Icon = "/WELVINIA.App;component/Images/diskdrive.png";
                localFolder.Lever = 0;
                localFolder.GetFileInFolder(extension);
                TreeNodes.Add(localFolder);

            }

            if (mode == OperationMode.Programs || mode == OperationMode.ProgramsNetwork)
            {
                WELVINIAFolder sdStorageFolder;
                WELVINIAFolder localFolder;
                string extension = FactoryExtension.GetExtension(DeviceFactory.CreateDevice(), mode);

                sdStorageFolder = new WELVINIAFolder();
                sdStorageFolder.Items = new List<WELVINIAFolder>();
                sdStorageFolder.Path = config.SDDriver + config.SDDriverPath;
                sdStorageFolder.Icon = "/WELVINIA.App;component/Images/sd_storage.png";
                if (Directory.Exists(config.SDDriver))
                {
                    sdStorageFolder.GetFileInFolder(extension);
                }

                // Every node listed from SD, and later from the local folder, gets the program
                // icon in place of the one set by GetFileInFolder.
                sdStorageFolder.Items?.ForEach(p => { p.Icon = "/WELVINIA.App;component/Images/icon_load_program.png"; });

                sdStorageFolder.Name = WELVINIA.Framework.Resources.Properties.Resources.TitleSDDriver;

                TreeNodes.Add(sdStorageFolder);
                // Add local drive storage
                localFolder = new WELVINIAFolder();
                localFolder.Path = config.ProgramFolder;
                localFolder.Name = WELVINIA.Framework.Resources.Properties.Resources.TitleLocalFolder;
                localFolder.Icon = "/WELVINIA.App;component/Images/diskdrive.png";
                localFolder.Lever = 0;
                localFolder.GetFileInFolder(extension);
                localFolder.Items?.ForEach(p => { p.Icon = "/WELVINIA.App;component/Images/icon_load_program.png"; });
                TreeNodes.Add(localFolder);
            }
        }

        /// <summary>
        /// Holds the directory of the executing assembly's file, computed once for the type.
        /// </summary>
        private static string executablePath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    }
}
