/*
 * Runs the environment setting screen: the constructor loads the stored settings, fills the
 * removable drive list and preselects the saved drive. The browse command lets the user pick the
 * library root folder. Save writes the chosen drive name and folder back and then raises Close.
 * Errors while loading or saving are shown in a message box rather than thrown.
 */
using WELVINIA.App.Model;
using WELVINIA.App.Utilities;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using WinForms = System.Windows.Forms;

namespace WELVINIA.App.ViewModel
{
    /// <summary>
    /// Environment setting screen
    /// </summary>
    public class EnvironmentSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Action Delegate
        /// </summary>
        public event Action Close;

        /// <summary>
        /// Target Device
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();

        /// <summary>
        /// Environment setting model
        /// </summary>
        private WELVINIAEnvironemtSettingModel environmentSetting = new WELVINIAEnvironemtSettingModel();

        /// <summary>
        /// Default Icon.
        /// </summary>
        public override string Icon
        {
            get
            {
                return ApplicationIcon.GetApplicationIcon();
            }
        }

        /// <summary>
        /// Library root folder
        /// </summary>
        private string rootFolder;

        /// <summary>
        /// Whether the library folder is shown
        /// </summary>
        private bool hasLibraryFolder;

        /// <summary>
        /// Gets or sets the library root folder.
        /// </summary>
        public string RootFolder
        {
            get { return rootFolder; }
            set
            {
                this.SetProperty(ref rootFolder, value, () => this.RootFolder);
            }
        }

        /// <summary>
        /// Gets or sets whether the library folder is shown.
        /// </summary>
        public bool HasLibraryFolder
        {
            get { return hasLibraryFolder; }
            set
            {
                this.SetProperty(ref hasLibraryFolder, value, () => this.HasLibraryFolder);

            }
        }

        #region List SD Card
        /// <summary>
        /// Removable drives
        /// </summary>
        private ObservableCollection<ItemSDCard> sdDrivers;
        /// <summary>
        /// Gets or sets the removable drives.
        /// </summary>
        public ObservableCollection<ItemSDCard> SDDrivers
        {
            get
            {
                return this.sdDrivers;
            }
            set
            {
                this.SetProperty(ref this.sdDrivers, value, () => this.SDDrivers);
            }
        }

        /// <summary>
        /// Selected SD card
        /// </summary>
        private ItemSDCard sdCardName;
        /// <summary>
        /// Gets or sets the selected SD card.
        /// </summary>
        public ItemSDCard SDCardName
        {
            set
            {
                this.SetProperty(ref this.sdCardName, value, () => this.SDCardName);
            }
            get
            {
                // When nothing is selected, a placeholder item named E:\ is created and kept; it
                // is not part of SDDrivers, and it gives Save a drive name to store.
                if (sdCardName == null)
                {
                    sdCardName = new ItemSDCard();
                    sdCardName.Name = "E:\\";
                }
                return sdCardName;
            }
        }

        /// <summary>
        /// Var the max height of form.
        /// </summary>
        private int heightForm = 225;

        /// <summary>
        /// To determine parameters heigth of form.
        /// </summary>
        public int HeightForm
        {
            set
            {
                this.SetProperty(ref this.heightForm, value, () => this.HeightForm);
            }
            get
            {
                return heightForm;
            }
        }
        #endregion

        #region Public

        /// <summary>
        /// The TitleForm
        /// </summary>
        private string screenTitle;

        /// <summary>
        /// Gets the title of screen follow target screen.
        /// </summary>
        public string ScreenTitle
        {
            get
            {
                // A null or empty title falls back to the resource text formatted with the target
                // device's name.
                if (string.IsNullOrEmpty(screenTitle))
                {
                    return string.Format(Resources.TitleNewSettingEnvironment, targetDevice.Name);
                }
                return screenTitle;
            }
            set { this.SetProperty(ref this.screenTitle, value, () => this.ScreenTitle); }
        }
        #endregion

        public EnvironmentSettingViewModel(bool hasLibraryFolder)
        {
            try
            {
                // Replaces the field's initial 225 with 235 when the library folder row is shown
                // and 175 when it is not.
                this.HeightForm = hasLibraryFolder ? 235 : 175;
                this.HasLibraryFolder = hasLibraryFolder;

                // Load has to run before the reads below, which take the saved folder and drive
                // from environmentSetting.Setting.
                environmentSetting.Load();
                RootFolder = environmentSetting.Setting.RootFolder;

                this.GetSDCard();

                // Selects the drive whose name equals the saved one; if that drive is not
                // attached, SDCardName keeps its placeholder.
                foreach (var item in this.SDDrivers)
                {
                    if (item.Name == environmentSetting.Setting.SDDriver)
                    {
                        this.SDCardName = item;
                    }
                }
            }
            catch
            {
                // Any failure while loading is shown, and the screen keeps whatever state was set
                // before it.
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }

        #region Browse Command
        private void BrowserPath()
        {
            WinForms.FolderBrowserDialog folderBrowserDialog = new WinForms.FolderBrowserDialog();
            folderBrowserDialog.Description = "ライブラリで使用するフォルダを選択してください。";
            // The dialog result is not checked; RootFolder changes only when SelectedPath is
            // non-empty.
            folderBrowserDialog.ShowDialog();
            if (!string.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
            {
                RootFolder = folderBrowserDialog.SelectedPath;
            }
        }

        private ICommand browseCommand = null;

        /// <summary>
        /// Set Browse Command
        /// </summary>
        public ICommand BrowseCommand
        {
            get
            {
                if (browseCommand == null)
                {
                    browseCommand = new DelegateCommand(param => BrowserPath());
                }

                return browseCommand;
            }
        }
        #endregion

        #region Save Command

        /// <summary>
        /// Save Command
        /// </summary>
        private ICommand saveCommand = null;

        /// <summary>
        /// Set Save Command
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (saveCommand == null)
                {
                    saveCommand = new DelegateCommand(param => Save());
                }

                return saveCommand;
            }
        }

        private void Save()
        {
            try
            {
                // Reading SDCardName here never yields null because of its fallback.
                environmentSetting.Setting.SDDriver = this.SDCardName.Name;
                environmentSetting.Setting.RootFolder = RootFolder;
                this.environmentSetting.Save();
                if (Close != null)
                {
                    // Close is raised only after a successful save; on failure the error is shown
                    // and the screen stays open.
                    Close();
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowDialogError(Resources.OperationUnSuccess);
            }
        }
        #endregion

        private void GetSDCard()
        {
            // Rebuilds the list from scratch with only removable drives, each paired with an icon
            // from ImageCache.
            this.SDDrivers = new ObservableCollection<ItemSDCard>();

            var drives = DriveInfo.GetDrives();
            foreach (var item in drives)
            {
                if (item.DriveType == DriveType.Removable)
                {
                    this.SDDrivers.Add(new ItemSDCard() { Name = item.Name, Icon = ImageCache.GetImage(item.Name) });
                }
            }
        }
    }

    /// <summary>
    /// To determine the item is SD Card
    /// </summary>
    public class ItemSDCard
    {
        /// <summary>
        /// The drive's root name as given by DriveInfo, such as E:\, which is also the value saved
        /// in the settings.
        /// </summary>
        public string Name { get; set; }

        public System.Windows.Media.Imaging.BitmapSource Icon { get; set; }
    }
}
