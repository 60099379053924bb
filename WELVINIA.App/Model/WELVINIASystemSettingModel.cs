/*
 * Holds one device system setting in memory and moves it between a binary file, a Shift_JIS CSV
 * file and the device through a WELVINIASession. The abstract base builds a default setting with
 * three function assignments, eight external inputs and ten outputs. Each device subclass wraps
 * those entries in "Extend" objects that carry the choices offered for that device, and the
 * factory at the end picks the subclass by device type. Whenever Load or DownloadSetting replaces
 * the setting object, ReLoadLoadData rebuilds the wrappers and property-change notices go out so
 * bindings see the new collections. LoadAudio and LoadProgram give one shared audio or program
 * setting to every wrapper.
 */
using WELVINIA.App.Utilities;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.ProgramSetting.Program;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Utilities.Network;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using WELVINIA.Framework.Resources.Properties;

namespace WELVINIA.App.Model
{
    /// <summary>
    /// Model class for WELVINIASystemSetting. This class is parent class for devices(DP320 and PT340). This class include method to read/write/download for WELVINIASystemSetting.
    /// </summary>
    public abstract class WELVINIASystemSettingModel : BindableBase, IDMRNetwork
    {
        /// <summary>
        /// Device built by DeviceFactory in the base constructor, separate from the device a
        /// subclass receives; it supplies the credentials for sessions, the ID for CSV export and
        /// the type test in LoadAudio.
        /// </summary>
        private Device targetDevice;

        #region Constructors

        /// <summary>
        /// Runs before any subclass constructor body, so the defaults from Init already exist when
        /// a subclass's CreateExternalControlInput and CreateFunctionAssignment index into them.
        /// </summary>
        public WELVINIASystemSettingModel()
        {
            targetDevice = DeviceFactory.CreateDevice();
            WELVINIASystemSetting = new WELVINIASystemSetting();
            // Init must follow the assignment above, since it fills the lists of that new setting
            // object.
            Init();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// WELVINIASystemSetting
        /// </summary>
        public WELVINIASystemSetting WELVINIASystemSetting
        {
            get;
            set;
        }

        /// <summary>
        /// Supplied by each subclass; the base reads it in SetIntialStatus, which needs at least
        /// eight entries, and in LoadAudio.
        /// </summary>
        public abstract ObservableCollection<ExternalControlInputExtend> ExternalControlInputExtends
        {
            get;
            set;
        }

        /// <summary>
        /// One wrapper per function key a device offers: two for DP320 and PT340, three for PT330.
        /// </summary>
        public abstract List<FunctionAssignmentExtend> FunctionAssignmentExtends
        {
            get;
            set;
        }

        /// <summary>
        /// Reads through to the current setting object, so after the setting is replaced it returns
        /// the new list; Load and DownloadSetting raise a change notice for it by name.
        /// </summary>
        public ObservableCollection<ExternalControlOutput> ExternalControlOutputNames
        {
            get
            {
                return WELVINIASystemSetting.ExternalControlOutputNames;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Save WELVINIASystemSetting object as a file with specified path.
        /// Serialize the 'WELVINIASystemSetting' object into byte array; then save the byte array into specified path.
        /// 1. If path is exist then full path if it is exist and not lock.
        /// 2. Write bytes.
        /// Return: True if WELVINIASystemSetting are save successful, false otherwise.
        /// </summary>
        /// <param name="fullPath">Full path name of file</param>
        /// <returns></returns>
        public bool Save(string fullPath = null)
        {
            // A caller must pass a path: with the default null, File.Exists returns false and
            // File.WriteAllBytes throws ArgumentNullException. Packing happens before any file is
            // touched, so a failure in Pack leaves an existing file in place.
            try
            {
                // Pack data to byte.
                byte[] data = WELVINIASystemSetting.Pack();

                //1. If path is exist then full path if it is exist and not lock.
                if (File.Exists(fullPath))
                {
                    //If path is not lock remove it.
                    if (!FileHandler.IsFileLocked(new FileInfo(fullPath)))
                    {
                        // File is ready for modify.
                        File.Delete(fullPath);
                    }
                    else
                    {
                        // A locked file is left as it is and nothing is written; this is the only
                        // case that reports false instead of throwing.
                        return false;
                    }
                }

                //2. Write data.
                File.WriteAllBytes(fullPath, data);

                return true;
            }
            catch (Exception)
            {
                // Rethrows unchanged, so IO errors such as a missing folder or denied access reach
                // the caller with their original stack.
                throw;
            }
        }

        /// <summary>
        /// Read data from file with specified file path to initialize data for the object.
        /// Reading the file at specified data and save to byte array var. Then deserialize the byte array var back to WELVINIASystemSetting object.
        ///
        /// Return: True if WELVINIASystemSetting data are loaded successful, false otherwise.
        /// </summary>
        /// <param name="fullPath">Full path name of file</param>
        /// <returns></returns>
        public bool Load(string fullPath = null)
        {
            // With the default null path File.ReadAllBytes throws. If reading or parsing throws,
            // the previous setting object stays, because the property is assigned only after both
            // steps succeed.
            try
            {
                //1. Read file.
                byte[] data = File.ReadAllBytes(fullPath);
                // Replaces the whole setting object, so the existing wrappers still point at
                // entries of the old one until ReLoadLoadData runs.
                WELVINIASystemSetting = new WELVINIASystemSetting(data);
                // Rebuilds the input and function wrappers from the new entries; unlike the
                // subclass constructors, this path does not run SetIntialStatus again.
                ReLoadLoadData();
                // Both wrapper collections are new instances after the rebuild and the outputs
                // list belongs to the new setting, so all three names are announced for bindings
                // to pick up.
                OnPropertyChanged("ExternalControlInputExtends");
                OnPropertyChanged("FunctionAssignmentExtends");
                OnPropertyChanged("ExternalControlOutputNames");
                return true;
            }
            catch
            {
                // Rethrows unchanged; every path that does not throw returns true.
                throw;
            }
        }

        /// <summary>
        /// Each subclass implements this by recreating its input and function wrappers from the
        /// current WELVINIASystemSetting; it must run whenever that object is replaced.
        /// </summary>
        public abstract void ReLoadLoadData();

        /// <summary>
        /// Fills the new setting with defaults: function assignments 1 to 3 named from
        /// Resources.Function (the second is Resources.Function + "(F2)"), inputs 1 to 8 and
        /// outputs 1 to 10. Subclasses index into these lists by position, so their loop limits
        /// must not go past these counts.
        /// </summary>
        private void Init()
        {
            WELVINIASystemSetting.FunctionAssignments = new List<FunctionAssignment>();
            for (int i = 1; i <= 3; i++)
            {
                WELVINIASystemSetting.FunctionAssignments.Add(new FunctionAssignment { Id = i, Name = Resources.Function + "(F" + i + ")", });
            }

            WELVINIASystemSetting.ExternalControlInputs = new List<ExternalControlInput>();
            for (int i = 1; i <= 8; i++)
            {
                // Each input starts with an OriginAudioSource of its own Id, so on a fresh model
                // the input wrappers select the original-source entry rather than none.
                WELVINIASystemSetting.ExternalControlInputs.Add(new ExternalControlInput { Id = i, Name = Resources.ExtInput + i, PlayBackAudioSource = new OriginAudioSource { Id = i } });
            }
            WELVINIASystemSetting.ExternalControlOutputNames = new ObservableCollection<ExternalControlOutput>();
            for (int i = 1; i <= 10; i++)
            {
                WELVINIASystemSetting.ExternalControlOutputNames.Add(new ExternalControlOutput { Id = i, Name = Resources.ExtOutput + i });
            }
        }

        /// <summary>
        /// Walks the first eight input wrappers. Where a wrapper's AudioSourceExtends list is set,
        /// it selects element i of that list for wrapper i, so input 3 (index 2) takes the third
        /// entry. There must be at least eight wrappers, and each non-null list must have more than
        /// i entries, or indexing throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetIntialStatus()
        {
            for (int i = 0; i < 8; i++)
            {
                if (ExternalControlInputExtends[i].AudioSourceExtends != null)
                {
                    ExternalControlInputExtends[i].AudioSourceExtend = ExternalControlInputExtends[i].AudioSourceExtends[i];
                }
            }
        }

        /// <summary>
        /// Maps a function-assignment kind code to the type it refers to: 1 message, 2 list, 4
        /// SimpleSD audio source, 5 program. 0, 3 and every other value give null, so a null result
        /// does not tell "none" apart from an unknown code.
        /// </summary>
        public Type FunctionAssignmentKindToObj(byte param)
        {
            switch (param)
            {
                case 0:
                    return null;
                case 1:
                    return typeof(MessageAudioSource);

                case 2:
                    return typeof(ListAudioSource);

                case 4:
                    return typeof(SimpleSDAudioSource);

                case 5:
                    return typeof(WELVINIAProgram);

                default:
                    return null;
            }
        }

        /// <summary>
        /// Queues one GET transaction for the system-setting file and passes the session to
        /// Authentication.Authenticate. On SUCCESS the first transaction's output replaces the
        /// local setting and the wrappers are rebuilt; when Path is non-empty, the result is also
        /// saved there. Any other result is returned as is and leaves the local setting unchanged.
        /// </summary>
        public Result DownloadSetting(string Path = "")
        {
            try
            {
                // Credentials and target come from targetDevice, not from a subclass's device
                // field.
                WELVINIASession welviniaSession = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                // The GET transaction carries no setting; the downloaded one is read from its
                // OutputSetting after Authenticate returns.
                welviniaSession.AddTransaction(CommandPairs.WELVINIA_FILE_SYSTEMSET, CommandAction.WELVINIA_COMMAND_ACTION_GET, null);
                Result result = Authentication.Authenticate(welviniaSession);
                if (result == Result.SUCCESS)
                {
                    // Transactions[0] is the single transaction added above; the cast throws
                    // InvalidCastException if its output is of another type.
                    WELVINIASystemSetting = (WELVINIASystemSetting)welviniaSession.Transactions[0].OutputSetting;
                    ReLoadLoadData();
                    OnPropertyChanged("ExternalControlInputExtends");
                    OnPropertyChanged("FunctionAssignmentExtends");
                    OnPropertyChanged("ExternalControlOutputNames");
                    if (!string.IsNullOrEmpty(Path))
                    {
                        // Save may return false for a locked file or throw; only a throw changes
                        // what this method reports.
                        Save(Path);
                    }
                }
                else
                {
                    return result;
                }
                return Result.SUCCESS;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Upload system setting to device.
        /// </summary>
        /// <param name="Path">System setting file path to upload.</param>
        public Result UploadSetting(string Path = "")
        {
            // Path is only tested for emptiness, and the file is not read: the transaction carries
            // the current in-memory WELVINIASystemSetting. An empty or null Path returns
            // ERROR_NO_FILE without contacting the device; otherwise the Authenticate result is
            // returned directly.
            try
            {
                if (!string.IsNullOrEmpty(Path))
                {
                    WELVINIASession welviniaSession = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                    welviniaSession.AddTransaction(CommandPairs.WELVINIA_FILE_SYSTEMSET, CommandAction.WELVINIA_COMMAND_ACTION_SET, WELVINIASystemSetting);
                    Result result = Authentication.Authenticate(welviniaSession);
                    return result;
                }
                return Result.ERROR_NO_FILE;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Writes the text from PackCSV, which receives targetDevice.ID, as Shift_JIS and replaces
        /// any file at path. There is no lock check like the one in Save, and errors propagate to
        /// the caller.
        /// </summary>
        public bool SaveFileCSV(string path)
        {
            try
            {
                string stream = WELVINIASystemSetting.PackCSV(targetDevice.ID);
                File.WriteAllText(path, stream, Encoding.GetEncoding("shift_jis"));
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds one WELVINIAAudioSetting and gives that same instance to every input and function
        /// wrapper. The branch depends on the type of targetDevice. For a PT330, WAV files are
        /// collected from the folder of path. Otherwise path is a packed audio-setting file, and
        /// its SD message files are looked for in the same folder.
        /// </summary>
        public void LoadAudio(string path)
        {
            try
            {
                WELVINIAAudioSetting WELVINIAAudioSetting = new WELVINIAAudioSetting();
                if (targetDevice is DevicePT330)
                {
                    // If the folder is missing, nothing is assigned and the wrappers keep their
                    // previous audio setting.
                    if (Directory.Exists(Path.GetDirectoryName(path)))
                    {
                        // path is used here only for its folder; the file it names need not exist.
                        string[] files = Directory.GetFiles(Path.GetDirectoryName(path), "*.wav");
                        // With no WAV files, no SD messages are added, but the setting is still
                        // assigned to the wrappers below.
                        if (files != null && files.Length > 0)
                        {
                            // Two SD slots are filled in order, IDInNo 1 then 2, so two messages
                            // are added whenever any WAV file exists.
                            for (int i = 0; i < 2; i++)
                            {
                                // This message is built only to read the ID it derives from
                                // IDInNo; that ID is compared with file names without extension.
                                WELVINIASimpleSDMessage simpleSD = new WELVINIASimpleSDMessage { IDInNo = (i + 1) };
                                // The comparison is case-sensitive, and the first matching file
                                // wins.
                                string target = files.FirstOrDefault(p => Path.GetFileNameWithoutExtension(p) == simpleSD.ID);
                                if (target != null)
                                {
                                    WELVINIAAudioSetting.SDMessages.Add(new WELVINIASimpleSDMessage { IDInNo = (i + 1), TargetSource = new WELVINIAAudioFile().CreateFileAudio(target.ToString()) });
                                }
                                else
                                {
                                    // A slot with no matching file still gets a message with no
                                    // target source, so slot numbering stays fixed.
                                    WELVINIAAudioSetting.SDMessages.Add(new WELVINIASimpleSDMessage { IDInNo = (i + 1) });
                                }
                            }
                        }

                        foreach (ExternalControlInputExtend variable in ExternalControlInputExtends)
                        {
                            variable.ListAudioSetting = WELVINIAAudioSetting;
                        }

                        foreach (FunctionAssignmentExtend fucAssignmentExtend in FunctionAssignmentExtends)
                        {
                            fucAssignmentExtend.ListAudioSetting = WELVINIAAudioSetting;
                        }
                    }
                }
                else
                {
                    // Load WELVINIAListAudioSetting from path.
                    byte[] byteList = File.ReadAllBytes(path);
                    // Unpacks from offset 0. If reading or unpacking throws, no wrapper changes,
                    // because the assignments come afterwards.
                    WELVINIAAudioSetting.UnPack(byteList, 0);

                    //Load all sd file
                    foreach (DMRSDMessage message in WELVINIAAudioSetting.SDMessages)
                    {
                        // Each message's FileName is joined to the folder of path; a message whose
                        // file is absent keeps whatever TargetSource UnPack gave it.
                        path = Path.GetDirectoryName(path) + "//" + message.FileName;

                        if (File.Exists(path))
                        {
                            // Only messages with an existing file get a new audio source built
                            // from it.
                            WELVINIAAudioFile audioSource = new WELVINIAAudioFile().CreateFileAudio(path);
                            message.TargetSource = audioSource;
                        }
                    }

                    // As in the PT330 branch, every wrapper receives this one instance, so a
                    // change made through one wrapper is seen by all of them.
                    foreach (ExternalControlInputExtend variable in ExternalControlInputExtends)
                    {
                        variable.ListAudioSetting = WELVINIAAudioSetting;
                    }

                    foreach (FunctionAssignmentExtend fucAssignmentExtend in FunctionAssignmentExtends)
                    {
                        fucAssignmentExtend.ListAudioSetting = WELVINIAAudioSetting;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads a packed program setting from path, unpacks it from offset 0 and gives the same
        /// instance to every function wrapper; input wrappers are not touched. If reading or
        /// unpacking throws, no wrapper changes.
        /// </summary>
        public void LoadProgram(string path)
        {
            try
            {
                WELVINIAProgramSetting WELVINIAProgramSetting = new WELVINIAProgramSetting();

                // Load WELVINIAProgramSetting from path.
                byte[] byteList = File.ReadAllBytes(path);
                WELVINIAProgramSetting.UnPack(byteList, 0);
                foreach (FunctionAssignmentExtend fucAssignmentExtend in FunctionAssignmentExtends)
                {
                    fucAssignmentExtend.ProgramSetting = WELVINIAProgramSetting;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// Model for a DP320: eight inputs offering none, original, message or list sources, and two
    /// function keys offering none or play audio source.
    /// </summary>
    public class WELVINIASystemSettingModelDP320 : WELVINIASystemSettingModel
    {
        /// <summary>
        /// Device passed in by the factory; it is handed to each FunctionAssignmentExtend and is
        /// separate from the base class's targetDevice.
        /// </summary>
        private Device device;

        #region Constructors

        /// <summary>
        /// The base constructor has already run Init. device must be set before
        /// CreateFunctionAssignment, which passes it on, and SetIntialStatus comes last because it
        /// reads the input wrappers built just before it.
        /// </summary>
        public WELVINIASystemSettingModelDP320(Device device)
        {
            this.device = device;
            CreateExternalControlInput();
            CreateFunctionAssignment();
            SetIntialStatus();
        }

        #endregion Constructors

        #region Properties

        public override ObservableCollection<ExternalControlInputExtend> ExternalControlInputExtends
        {
            get;
            set;
        }

        public override List<FunctionAssignmentExtend> FunctionAssignmentExtends
        {
            get;
            set;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Builds eight wrappers, each holding the input entry at the same position. Each wrapper
        /// gets its own type-to-label map of allowed sources. The selected item is the map entry
        /// whose key is the exact runtime type of the input's PlayBackAudioSource, or the none
        /// entry when that source is null.
        /// </summary>
        private void CreateExternalControlInput()
        {
            ExternalControlInputExtends = new ObservableCollection<ExternalControlInputExtend>();
            ExternalControlInputExtend externalControlInputExtend;
            for (int i = 1; i <= 8; i++)
            {
                externalControlInputExtend = new ExternalControlInputExtend();
                externalControlInputExtend.ExternalControlInput = WELVINIASystemSetting.ExternalControlInputs[i - 1];
                externalControlInputExtend.Sources = new Dictionary<Type, string>();
                externalControlInputExtend.Sources.Add(typeof(string), Resources.None);
                externalControlInputExtend.Sources.Add(typeof(OriginAudioSource), Resources.OriginalSource);
                externalControlInputExtend.Sources.Add(typeof(MessageAudioSource), Resources.MessageSource);
                externalControlInputExtend.Sources.Add(typeof(ListAudioSource), Resources.ListSource);
                // Duration and AudioSourceName on the entry are cleared on every build, including
                // rebuilds after Load or download.
                externalControlInputExtend.ExternalControlInput.Duration = "";
                externalControlInputExtend.ExternalControlInput.AudioSourceName = "";
                if (externalControlInputExtend.Sources != null)
                {
                    if (WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource != null)
                    {
                        foreach (KeyValuePair<Type, string> source in externalControlInputExtend.Sources)
                        {
                            // The match must be exact, so a source type that is not a key in this
                            // map, such as SimpleSDAudioSource, leaves SelectItemSource unset by
                            // this loop.
                            if (source.Key == WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource.GetType())
                            {
                                externalControlInputExtend.SelectItemSource = source;
                            }
                        }
                    }
                    else
                    {
                        // The typeof(string) key stands for the none choice.
                        foreach (KeyValuePair<Type, string> source in externalControlInputExtend.Sources)
                        {
                            if (source.Key == typeof(string))
                            {
                                externalControlInputExtend.SelectItemSource = source;
                                break;
                            }
                        }
                    }
                }

                // Runs only if AudioSourceExtends is already filled at this point. It swaps
                // PlayBackAudioSource for the instance in that list with the same Id, so the
                // setting and the wrapper's list refer to one object. The list must contain that
                // Id: otherwise FirstOrDefault returns null and the .AudioSource access throws
                // NullReferenceException.
                if (externalControlInputExtend.AudioSourceExtends != null && WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource != null)
                {
                    WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource = externalControlInputExtend.AudioSourceExtends.FirstOrDefault(p => p.AudioSource.Id == WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource.Id).AudioSource;
                }
                ExternalControlInputExtends.Add(externalControlInputExtend);
            }
        }

        /// <summary>
        /// Wraps only the first two of the three function entries from Init; the third stays in the
        /// setting without a wrapper. This map offers only none and play audio source.
        /// </summary>
        private void CreateFunctionAssignment()
        {
            FunctionAssignmentExtends = new List<FunctionAssignmentExtend>();
            for (int i = 1; i <= 2; i++)
            {
                FunctionAssignmentExtend functionAssignmentExtend = new FunctionAssignmentExtend(device);
                functionAssignmentExtend.FunctionAssignment = WELVINIASystemSetting.FunctionAssignments[i - 1];
                functionAssignmentExtend.AssignmentFunctions = new Dictionary<Type, string>();
                functionAssignmentExtend.AssignmentFunctions.Add(typeof(string), Resources.NoFunctionAssignment);
                functionAssignmentExtend.AssignmentFunctions.Add(typeof(AudioSource), Resources.PlayAudiosource);
                functionAssignmentExtend.FunctionAssignment.TargetDuration = "";
                functionAssignmentExtend.FunctionAssignment.TargetName = "";
                if (functionAssignmentExtend.AssignmentFunctions != null)
                {
                    // A code above 0 other than 5 selects the play-audio-source entry; for
                    // example, code 2 selects it. Code 5 would select a program entry, but this
                    // map has none, so for code 5 nothing is selected here.
                    if (Convert.ToInt16(functionAssignmentExtend.FunctionAssignment.FunctionAssignmentType) > 0)
                    {
                        // Program and Audio scoure are exclusive
                        foreach (KeyValuePair<Type, string> item in functionAssignmentExtend.AssignmentFunctions)
                        {
                            // Select program
                            if (item.Key == typeof(WELVINIAProgram) && WELVINIASystemSetting.FunctionAssignments[i - 1].FunctionAssignmentType == 5)
                            {
                                functionAssignmentExtend.SelectItemAssignmentFunction = item;
                            }
                            else
                                // Select Audio source
                                if (item.Key == typeof(AudioSource) &&
                                (WELVINIASystemSetting.FunctionAssignments[i - 1].FunctionAssignmentType != 5) && WELVINIASystemSetting.FunctionAssignments[i - 1].FunctionAssignmentType != 0)
                            {
                                functionAssignmentExtend.SelectItemAssignmentFunction = item;
                            }
                        }
                    }
                    else
                    if (Convert.ToInt16(functionAssignmentExtend.FunctionAssignment.FunctionAssignmentType) == 0)
                    {
                        // Code 0 takes the first entry the dictionary enumerates and stops.
                        foreach (KeyValuePair<Type, string> item in functionAssignmentExtend.AssignmentFunctions)
                        {
                            functionAssignmentExtend.SelectItemAssignmentFunction = item;
                            break;
                        }
                    }
                }

                FunctionAssignmentExtends.Add(functionAssignmentExtend);
            }
        }

        /// <summary>
        /// Replaces both wrapper lists with new collections built from the current setting; the
        /// base class raises the change notices afterwards.
        /// </summary>
        public override void ReLoadLoadData()
        {
            CreateExternalControlInput();
            CreateFunctionAssignment();
        }

        #endregion Methods
    }

    /// <summary>
    /// Model for a PT330: inputs offer none, original or SimpleSD sources, and all three function
    /// keys can play an audio source or change program.
    /// </summary>
    public class WELVINIASystemSettingModelPT330 : WELVINIASystemSettingModel
    {
        private Device device;

        #region Constructors

        public WELVINIASystemSettingModelPT330(Device device)
        {
            this.device = device;
            CreateExternalControlInput();
            CreateFunctionAssignment();
            SetIntialStatus();
        }

        #endregion Constructors

        #region Properties

        public override ObservableCollection<ExternalControlInputExtend> ExternalControlInputExtends
        {
            get;
            set;
        }

        public override List<FunctionAssignmentExtend> FunctionAssignmentExtends
        {
            get;
            set;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Same steps as the DP320 version, with a different source map: SimpleSDAudioSource
        /// replaces the message and list entries, so an input whose source is a message or list
        /// source gets no selection here.
        /// </summary>
        private void CreateExternalControlInput()
        {
            ExternalControlInputExtends = new ObservableCollection<ExternalControlInputExtend>();
            ExternalControlInputExtend externalControlInputExtend;
            for (int i = 1; i <= 8; i++)
            {
                externalControlInputExtend = new ExternalControlInputExtend();
                externalControlInputExtend.ExternalControlInput = WELVINIASystemSetting.ExternalControlInputs[i - 1];
                externalControlInputExtend.Sources = new Dictionary<Type, string>();
                externalControlInputExtend.Sources.Add(typeof(string), Resources.None);
                externalControlInputExtend.Sources.Add(typeof(OriginAudioSource), Resources.OriginalSource);
                externalControlInputExtend.Sources.Add(typeof(SimpleSDAudioSource), Resources.SimpleSD);
                externalControlInputExtend.ExternalControlInput.Duration = "";
                externalControlInputExtend.ExternalControlInput.AudioSourceName = "";
                if (externalControlInputExtend.Sources != null)
                {
                    if (WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource != null)
                    {
                        foreach (KeyValuePair<Type, string> source in externalControlInputExtend.Sources)
                        {
                            if (source.Key == WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource.GetType())
                            {
                                externalControlInputExtend.SelectItemSource = source;
                            }
                        }
                    }
                    else
                    {
                        foreach (KeyValuePair<Type, string> source in externalControlInputExtend.Sources)
                        {
                            if (source.Key == typeof(string))
                            {
                                externalControlInputExtend.SelectItemSource = source;
                                break;
                            }
                        }
                    }
                }

                if (externalControlInputExtend.AudioSourceExtends != null && WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource != null)
                {
                    WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource = externalControlInputExtend.AudioSourceExtends.FirstOrDefault(p => p.AudioSource.Id == WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource.Id).AudioSource;
                }
                ExternalControlInputExtends.Add(externalControlInputExtend);
            }
        }

        /// <summary>
        /// Wraps all three function entries from Init; function is the loop limit and must not
        /// exceed that count.
        /// </summary>
        private void CreateFunctionAssignment()
        {
            int function = 3;
            FunctionAssignmentExtends = new List<FunctionAssignmentExtend>();
            for (int i = 1; i <= function; i++)
            {
                FunctionAssignmentExtend functionAssignmentExtend = new FunctionAssignmentExtend(device);
                functionAssignmentExtend.FunctionAssignment = WELVINIASystemSetting.FunctionAssignments[i - 1];
                functionAssignmentExtend.AssignmentFunctions = new Dictionary<Type, string>();
                functionAssignmentExtend.AssignmentFunctions.Add(typeof(string), Resources.NoFunctionAssignment);
                functionAssignmentExtend.AssignmentFunctions.Add(typeof(AudioSource), Resources.PlayAudiosource);
                // Because this map has a program entry, code 5 selects change program, any other
                // code above 0 selects play audio source, and code 0 takes the first enumerated
                // entry.
                functionAssignmentExtend.AssignmentFunctions.Add(typeof(WELVINIAProgram), Resources.ChangeProgram);
                functionAssignmentExtend.FunctionAssignment.TargetDuration = "";
                functionAssignmentExtend.FunctionAssignment.TargetName = "";
                if (functionAssignmentExtend.AssignmentFunctions != null)
                {
                    if (Convert.ToInt16(functionAssignmentExtend.FunctionAssignment.FunctionAssignmentType) > 0)
                    {
                        // Program and Audio scoure are exclusive
                        foreach (KeyValuePair<Type, string> item in functionAssignmentExtend.AssignmentFunctions)
                        {
                            // Select program
                            if (item.Key == typeof(WELVINIAProgram) && WELVINIASystemSetting.FunctionAssignments[i - 1].FunctionAssignmentType == 5)
                            {
                                functionAssignmentExtend.SelectItemAssignmentFunction = item;
                            }
                            else
                                // Select Audio source
                                if (item.Key == typeof(AudioSource) &&
                                (WELVINIASystemSetting.FunctionAssignments[i - 1].FunctionAssignmentType != 5) && WELVINIASystemSetting.FunctionAssignments[i - 1].FunctionAssignmentType != 0)
                            {
                                functionAssignmentExtend.SelectItemAssignmentFunction = item;
                            }
                        }
                    }
                    else
                    if (Convert.ToInt16(functionAssignmentExtend.FunctionAssignment.FunctionAssignmentType) == 0)
                    {
                        foreach (KeyValuePair<Type, string> item in functionAssignmentExtend.AssignmentFunctions)
                        {
                            functionAssignmentExtend.SelectItemAssignmentFunction = item;
                            break;
                        }
                    }
                }
                FunctionAssignmentExtends.Add(functionAssignmentExtend);
            }
        }

        /// <summary>
        /// Rebuilds both wrapper lists from the current setting, as in the other models.
        /// </summary>
        public override void ReLoadLoadData()
        {
            CreateExternalControlInput();
            CreateFunctionAssignment();
        }

        #endregion Methods
    }

    /// <summary>
    /// Model for a PT340: inputs offer the same four sources as on the DP320, and two function keys
    /// offer none, play audio source or change program.
    /// </summary>
    public class WELVINIASystemSettingModelPT340 : WELVINIASystemSettingModel
    {
        private Device device;

        #region Constructors

        public WELVINIASystemSettingModelPT340(Device device)
        {
            this.device = device;
            CreateExternalControlInput();
            CreateFunctionAssignment();
            SetIntialStatus();
        }

        #endregion Constructors

        #region Properties

        public override ObservableCollection<ExternalControlInputExtend> ExternalControlInputExtends
        {
            get;
            set;
        }

        public override List<FunctionAssignmentExtend> FunctionAssignmentExtends
        {
            get;
            set;
        }

        #endregion Properties

        #region Methods

        private void CreateExternalControlInput()
        {
            ExternalControlInputExtends = new ObservableCollection<ExternalControlInputExtend>();
            ExternalControlInputExtend externalControlInputExtend;
            // i < 9 covers inputs 1 to 8, the same eight as the other models.
            for (int i = 1; i < 9; i++)
            {
                externalControlInputExtend = new ExternalControlInputExtend();
                externalControlInputExtend.ExternalControlInput = WELVINIASystemSetting.ExternalControlInputs[i - 1];
                externalControlInputExtend.Sources = new Dictionary<Type, string>();
                externalControlInputExtend.Sources.Add(typeof(string), Resources.None);
                externalControlInputExtend.Sources.Add(typeof(OriginAudioSource), Resources.OriginalSource);
                externalControlInputExtend.Sources.Add(typeof(MessageAudioSource), Resources.MessageSource);
                externalControlInputExtend.Sources.Add(typeof(ListAudioSource), Resources.ListSource);
                externalControlInputExtend.ExternalControlInput.Duration = "";
                externalControlInputExtend.ExternalControlInput.AudioSourceName = "";
                if (externalControlInputExtend.Sources != null)
                {
                    if (WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource != null)
                    {
                        foreach (KeyValuePair<Type, string> source in externalControlInputExtend.Sources)
                        {
                            if (source.Key == WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource.GetType())
                            {
                                externalControlInputExtend.SelectItemSource = source;
                            }
                        }
                    }
                    else
                    {
                        foreach (KeyValuePair<Type, string> source in externalControlInputExtend.Sources)
                        {
                            if (source.Key == typeof(string))
                            {
                                externalControlInputExtend.SelectItemSource = source;
                                break;
                            }
                        }
                    }
                }

                if (externalControlInputExtend.AudioSourceExtends != null && WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource != null)
                {
                    WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource = externalControlInputExtend.AudioSourceExtends.FirstOrDefault(p => p.AudioSource.Id == WELVINIASystemSetting.ExternalControlInputs[i - 1].PlayBackAudioSource.Id).AudioSource;
                }
                ExternalControlInputExtends.Add(externalControlInputExtend);
            }
        }

        private void CreateFunctionAssignment()
        {
            FunctionAssignmentExtends = new List<FunctionAssignmentExtend>();
            // i < 3 wraps function entries 1 and 2 only; the third from Init has no wrapper.
            for (int i = 1; i < 3; i++)
            {
                FunctionAssignmentExtend functionAssignmentExtend = new FunctionAssignmentExtend(device);
                functionAssignmentExtend.FunctionAssignment = WELVINIASystemSetting.FunctionAssignments[i - 1];
                functionAssignmentExtend.AssignmentFunctions = new Dictionary<Type, string>();
                functionAssignmentExtend.AssignmentFunctions.Add(typeof(string), Resources.NoFunctionAssignment);
                functionAssignmentExtend.AssignmentFunctions.Add(typeof(AudioSource), Resources.PlayAudiosource);
                functionAssignmentExtend.AssignmentFunctions.Add(typeof(WELVINIAProgram), Resources.ChangeProgram);
                functionAssignmentExtend.FunctionAssignment.TargetDuration = "";
                functionAssignmentExtend.FunctionAssignment.TargetName = "";
                if (functionAssignmentExtend.AssignmentFunctions != null)
                {
                    // Code 5 selects change program here because this map includes the program
                    // entry, which the DP320 map lacks.
                    if (Convert.ToInt16(functionAssignmentExtend.FunctionAssignment.FunctionAssignmentType) > 0)
                    {
                        // Program and Audio scoure are exclusive
                        foreach (KeyValuePair<Type, string> item in functionAssignmentExtend.AssignmentFunctions)
                        {
                            // Select program
                            if (item.Key == typeof(WELVINIAProgram) && WELVINIASystemSetting.FunctionAssignments[i - 1].FunctionAssignmentType == 5)
                            {
                                functionAssignmentExtend.SelectItemAssignmentFunction = item;
                            }
                            else
                                // Select Audio source
                                if (item.Key == typeof(AudioSource) &&
                                (WELVINIASystemSetting.FunctionAssignments[i - 1].FunctionAssignmentType != 5) && WELVINIASystemSetting.FunctionAssignments[i - 1].FunctionAssignmentType != 0)
                            {
                                functionAssignmentExtend.SelectItemAssignmentFunction = item;
                            }
                        }
                    }
                    else
                    if (Convert.ToInt16(functionAssignmentExtend.FunctionAssignment.FunctionAssignmentType) == 0)
                    {
                        foreach (KeyValuePair<Type, string> item in functionAssignmentExtend.AssignmentFunctions)
                        {
                            functionAssignmentExtend.SelectItemAssignmentFunction = item;
                            break;
                        }
                    }
                }

                FunctionAssignmentExtends.Add(functionAssignmentExtend);
            }
        }

        /// <summary>
        /// Rebuilds both wrapper lists from the current setting for the base class's Load and
        /// DownloadSetting.
        /// </summary>
        public override void ReLoadLoadData()
        {
            CreateExternalControlInput();
            CreateFunctionAssignment();
        }

        #endregion Methods
    }

    public class WELVINIASystemSettingModelFactory
    {
        #region Methods

        /// <summary>
        /// Chooses the subclass by the runtime type of device; that device goes to the subclass for
        /// its function wrappers.
        /// </summary>
        public static WELVINIASystemSettingModel CreateSystemSettingModel(Device device)
        {
            if (device is DeviceDP320)
            {
                return new WELVINIASystemSettingModelDP320(device);
            }
            else
            if (device is DevicePT330)
            {
                return new WELVINIASystemSettingModelPT330(device);
            }
            else
            if (device is DevicePT340)
            {
                return new WELVINIASystemSettingModelPT340(device);
            }
            // Any other device type, and a null device, yield null, so callers must check the
            // result before use.
            return null;
        }

        #endregion Methods
    }
}
