/*
 * Turns device event log entries into display rows and saves them as a CSV file. The constructor
 * builds a four-level code dictionary (K, D, F and additional codes) from an embedded XML
 * resource. Entries come either from the device, through a session that gets the event log data,
 * or from a binary file unpacked from offset 0; for a DeviceDP320 target, both paths shift every
 * entry time by how long ago the unit started. Each entry is turned into a row through dictionary
 * lookups, and network command entries are re-encoded to bytes and decoded by their request
 * command. Rows that fail decoding are dropped, and the rest are sorted by time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure.Behavior;
using WELVINIA.Infrastructure.MessageBox;
using WELVINIA.Infrastructure.MVVM;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Utilities.Network;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Domain;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Framework.Network.Command;
using WELVINIA.Framework.Network.Command.Request;
using System.Text;

namespace WELVINIA.App.Model
{
    /// <summary>
    /// Plays two roles: the instance that loads data holds the row collection in LogsModels, and
    /// each row is itself an instance of this class with only its display properties filled.
    /// </summary>
    public class WELVINIALogsModel : BindableBase, IDMRFile, IDMRNetwork
    {
    	/// <summary>
    	/// The most recently loaded or downloaded log data set; Load and DownloadSetting each
    	/// replace it before building rows.
    	/// </summary>
    	private WELVINIALogDataSetting logDataSetting;
    	
        private int id;
        public int ID
        {
            set
            {
                SetProperty(ref id, value, "ID");
            }
            get
            {
                return id;
            }
        }
        private DateTime datetime;
        public DateTime Datetime
        {
            set
            {
                SetProperty(ref datetime, value, "Datetime");
            }
            get
            {
                return datetime;
            }
        }
        private DateTime time;
        public DateTime Time
        {
            set
            {
                SetProperty(ref time, value, "Time");
            }
            get
            {
                return time;
            }
        }
        public string Classification
        {
            get;
            set;
        }
        public string Content
        {
            get;
            set;
        }
        public string AdditionalData
        {
            get;
            set;
        }

        /// <summary>
        /// Replaced as a whole by GenerateLogsModels instead of being edited in place, so bindings
        /// get a property change through SetProperty.
        /// </summary>
        private SortableObservableCollection<WELVINIALogsModel> logsModels;
        public SortableObservableCollection<WELVINIALogsModel> LogsModels
        {
            set
            {
                SetProperty(ref logsModels, value, "LogsModels");
            }
            get
            {
                return logsModels;
            }
        }

        /// <summary>
        /// Created once per instance; its user name and password open the download session, and its
        /// concrete type decides whether times are shifted.
        /// </summary>
        private Device targetDevice = DeviceFactory.CreateDevice();
        private const string seperator = ",";

        /// <summary>
        /// Top-level K codes in the XML's document order; lookups take the first match, so that
        /// order decides ties.
        /// </summary>
        private List<KLogCode> DictionnaryLogcode = new List<KLogCode>();
        /// <summary>
        /// Holds the raw additional data of the last network command entry converted, and is only
        /// written.
        /// </summary>
        private string forDebug = "";

        /// <summary>
        /// If the embedded resource is not found, the stream is null and the dictionary stays
        /// empty, so rows get empty classification and content and keep their raw additional data.
        /// </summary>
        public WELVINIALogsModel()
        {
        	logDataSetting = new WELVINIALogDataSetting();
            Stream s =
                Assembly.GetExecutingAssembly().GetManifestResourceStream("WELVINIA.App.WELVINIALog.xml");

            if (s != null)
            {
                ReadFileXML(s);
            }

        }

        /// <summary>
        /// Expects a root whose children are K_No elements, each holding Name, Key and any number
        /// of D_No; D_No holds Name, Key and F_No; F_No holds Name, Key and A_No; A_No holds Name
        /// and Key. Any other element is skipped.
        /// </summary>
        private void ReadFileXML(Stream xmlStream)
        {
            XmlDocument xmldoc = new XmlDocument();
            try
            {
                xmldoc.Load(xmlStream);
                // Each child of the root adds one KLogCode, even one not named K_No, which then
                // keeps its Name and Key unset and no children.
                foreach (XmlNode root in xmldoc.DocumentElement.ChildNodes)
                {
                    KLogCode k = new KLogCode();
                    k.Childs = new List<LogCode>();
                    foreach (XmlNode node in root.ChildNodes)
                    {
                        // The parent test passes only when the child's parent is a K_No element,
                        // so only K_No children of the root are read.
                        if (node.ParentNode.Name == "K_No")
                        {
                            if (node.Name == "Name")
                            {
                                k.Name = node.InnerText;
                            }
                            else if (node.Name == "Key")
                            {
                                k.Key = node.InnerText;
                            }
                            else if (node.Name == "D_No")
                            {
                                DLogCode d = new DLogCode();
                                d.Childs = new List<LogCode>();
                                foreach (XmlNode nodeD in node.ChildNodes)
                                {
                                    if (nodeD.ParentNode.Name == "D_No")
                                    {
                                        if (nodeD.Name == "Name")
                                        {
                                            d.Name = nodeD.InnerText;
                                        }
                                        else if (nodeD.Name == "Key")
                                        {
                                            d.Key = nodeD.InnerText;
                                        }
                                        else if (nodeD.Name == "F_No")
                                        {
                                            // Setting f.Key below goes through the FLogCode.Key
                                            // setter, which also parses a "～" range into RangeMin
                                            // and RangeMax.
                                            FLogCode f = new FLogCode();
                                            f.Childs = new List<LogCode>();
                                            foreach (XmlNode nodeF in nodeD.ChildNodes)
                                            {
                                                if (nodeF.ParentNode.Name == "F_No")
                                                {
                                                    if (nodeF.Name == "Name")
                                                    {
                                                        f.Name = nodeF.InnerText;
                                                    }
                                                    else if (nodeF.Name == "Key")
                                                    {
                                                        f.Key = nodeF.InnerText;
                                                    }
                                                    else if (nodeF.Name == "A_No")
                                                    {
                                                        AdditionalCode a = new AdditionalCode();
                                                        foreach (XmlNode nodeA in nodeF.ChildNodes)
                                                        {
                                                            if (nodeA.ParentNode.Name == "A_No")
                                                            {
                                                                if (nodeA.Name == "Name")
                                                                {
                                                                    a.Name = nodeA.InnerText;
                                                                }
                                                                else if (nodeA.Name == "Key")
                                                                {
                                                                    a.Key = nodeA.InnerText;
                                                                }
                                                            }
                                                        }
                                                        f.Childs.Add(a);
                                                    }
                                                }
                                            }
                                            d.Childs.Add(f);

                                        }
                                    }
                                }
                                k.Childs.Add(d);
                            }
                        }
                    }
                    // Added after all its children, so the entry is complete once it is in the
                    // list.
                    DictionnaryLogcode.Add(k);
                }
            }
            catch (Exception e)
            {
                // Rethrows only the message as a plain Exception, so the original exception type
                // and stack trace do not reach the caller.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Writes the current rows, not the raw data set, so LogsModels must have been filled by
        /// Load or DownloadSetting first.
        /// </summary>
        public void Save(string fullPath = null)
        {
            try
            {
                string dataFile = this.CreateCSVTextFile(this.LogsModels);
                // Written in Shift_JIS; the default null path makes File.WriteAllText throw
                // ArgumentNullException, so callers must pass a path.
                File.WriteAllText(fullPath, dataFile, Encoding.GetEncoding("Shift_JIS"));
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Load(string fullPath = null)
        {
            try
            {
            	byte[] dataBytes = File.ReadAllBytes(fullPath);
            	logDataSetting = new WELVINIALogDataSetting();
            	// The file holds the packed data set read from offset 0; a null path throws here
            	// as it does in Save.
            	logDataSetting.UnPack(dataBytes, 0);
            	// Stays zero unless the target is a DeviceDP320 whose start time is earlier than
            	// now.
            	TimeSpan timeDifference = new TimeSpan(0, 0, 0);
            	if (logDataSetting != null && targetDevice is DeviceDP320)
            	{
            		DateTime unitStartTime = ((DeviceDP320)targetDevice).UnitStartTime;
            		// Example: if the unit start time is 30 minutes before now, the set time and
            		// every entry time move forward by 30 minutes; a start time in the future
            		// leaves them unchanged.
            		if (DateTime.Now > unitStartTime)
            		{
            			DateTime currentTime = DateTime.Now;
            			timeDifference = currentTime.Subtract(unitStartTime);
            		}
            		logDataSetting.OccuredDateTime = logDataSetting.OccuredDateTime.Add(timeDifference);
            		
            		foreach (WELVINIALogData data in logDataSetting.LogDatas)
            		{
            			data.OccuredDateTime = data.OccuredDateTime.Add(timeDifference);
            		}
            	}
            	
                // Builds the rows from the shifted entries, replacing any earlier rows.
                GenerateLogsModels(logDataSetting.LogDatas);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The Path argument is not used. A non-OK result is returned at once and leaves the
        /// current rows and data set unchanged, and exceptions reach the caller.
        /// </summary>
        public Result DownloadSetting(string Path = "")
        {
            try
            {
                WELVINIASession WELVINIASession = new WELVINIASession(targetDevice.UserName, targetDevice.Password, targetDevice);
                // A single Get transaction, so the only output read afterwards is at index 0.
                WELVINIASession.AddTransaction(CommandPairs.WELVINIA_EVENT_LOGDATA, CommandAction.Get, null);

                Result result = Utilities.Authentication.Authenticate(WELVINIASession);

                if (result == Result.OK)
                {
                	// The transaction output is cast to the log data set type, and the same time
                	// shift as in Load is applied before building rows.
                	logDataSetting = (WELVINIALogDataSetting)WELVINIASession.Transactions[0].OutputSetting;
                	TimeSpan timeDifference = new TimeSpan(0, 0, 0);
                	if (logDataSetting != null && targetDevice is DeviceDP320)
                	{
                		DateTime unitStartTime = ((DeviceDP320)targetDevice).UnitStartTime;
                		
                		if (DateTime.Now > unitStartTime)
                		{
                			DateTime currentTime = DateTime.Now;                			
                			timeDifference = currentTime.Subtract(unitStartTime);
                		}
                		logDataSetting.OccuredDateTime = logDataSetting.OccuredDateTime.Add(timeDifference);
                		
                		foreach (WELVINIALogData data in logDataSetting.LogDatas)
                		{
                			data.OccuredDateTime = data.OccuredDateTime.Add(timeDifference);
                		}                			
                	}                
                    GenerateLogsModels(logDataSetting.LogDatas);
                }
                else return result;
            }
            catch
            {
                throw;
            }
            return Result.OK;
        }

        public Result UploadSetting(string Path = "")
        {
            // Log data can only be read from the device, so this always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// A null list still produces an empty collection, so LogsModels is never left null after
        /// this runs.
        /// </summary>
        private void GenerateLogsModels(List<WELVINIALogData> data)
        {
            if (data != null)
            {
                // Entries that convert to null (network command logs with no REQ marker) are
                // filtered out here.
                LogsModels = new SortableObservableCollection<WELVINIALogsModel>(data.ConvertAll<WELVINIALogsModel>(WELVINIALogDataToWELVINIALogsModel).Where(p => p != null));
            }
            else LogsModels = new SortableObservableCollection<WELVINIALogsModel>();

            // Sorted by the full date and time; the Time property carries only the time of day.
            LogsModels.Sort(p => p.Datetime);
        }

        /// <summary>
        /// Walks the dictionary K, then D, then F, then additional code, each level searched only
        /// inside the previous match, so a miss at one level leaves all deeper levels null.
        /// </summary>
        private WELVINIALogsModel WELVINIALogDataToWELVINIALogsModel(WELVINIALogData logdata)
        {
            // Matching is by substring of the key and the first entry in document order wins, e.g.
            // a K number of 1 matches a Key "11" if that entry comes first.
            KLogCode theKLogCode = DictionnaryLogcode.FirstOrDefault(p => p.Key.Contains(logdata.LogDataKNo.ToString()));
            LogCode theLogCode = theKLogCode != null ? theKLogCode.Childs.FirstOrDefault(p => p.Key.Contains(logdata.LogDataDNo.ToString())) : null;
            // Takes the first F child whose key contains the F number or whose key is a "～" range,
            // so a range key can match any F number.
            LogCode theFLogCode = theLogCode != null ? theLogCode.Childs.FirstOrDefault(p => p.Key.Contains(logdata.LogDataFNo.ToString()) || p.Key.Contains("～")) : null;
            // The FLogCode is a shared dictionary object, so its Index is overwritten for each
            // entry converted.
            if (theFLogCode != null)
            {
                (theFLogCode as FLogCode).Index = theFLogCode.Key.Contains("～") ? int.Parse(logdata.LogDataFNo.ToString().Trim()) : 0;
            }
            // When no additional code key contains the entry's additional info, the raw info is
            // kept as AdditionalData.
            LogCode theAdditionalCode = theFLogCode != null ? theFLogCode.Childs.FirstOrDefault(p => p.Key.Contains(logdata.AdditionalInfor)) : null;
            // For a range key this replaces the Index set above, e.g. with Key "1～24": F number 5
            // gives Index 5, while 0 or 30 gives Index 0.
            if (theFLogCode != null //theFLogCode group with jingle number
                && theFLogCode is FLogCode
                && theFLogCode.Key.Contains("～")) //FLogCode with "～" must have index for jingle number
            {
                (theFLogCode as FLogCode).Index = Convert.ToInt16(logdata.LogDataFNo) < (theFLogCode as FLogCode).RangeMin
                    || Convert.ToInt16(logdata.LogDataFNo) > (theFLogCode as FLogCode).RangeMax
                    ? 0// the default jingle number for other cases
                    : Convert.ToInt16(logdata.LogDataFNo);// set jingle index to list jingle
            }
            // Content reads the F code's Name right after its Index is set, so the number or
            // "none" suffix is fixed into this row before the next entry changes the shared Index.
            WELVINIALogsModel data = new WELVINIALogsModel
            {
                ID = logdata.ID,
                Datetime = logdata.OccuredDateTime,
                Time = new DateTime(2015, 1, 1, logdata.OccuredDateTime.Hour, logdata.OccuredDateTime.Minute, logdata.OccuredDateTime.Second, logdata.OccuredDateTime.Millisecond),
                AdditionalData = theAdditionalCode != null ? theAdditionalCode.Name : logdata.AdditionalInfor,
                Classification = theKLogCode != null ? theKLogCode.Name : "",
                Content = (theLogCode != null ? theLogCode.Name : "") + " " + (theFLogCode != null ? theFLogCode.Name : "")
            };

            //Normalize network command log
            if (logdata.LogDataKNo == 11 && logdata.LogDataDNo == 3 && logdata.LogDataFNo == 0)
            {
                // Applies only to K 11, D 3, F 0 entries; without a REQ marker the entry is
                // dropped by returning null.
                byte[] buffer = NormalizeLogStringToByteArray(data.AdditionalData);
                forDebug = data.AdditionalData;
                if (buffer != null)
                {
                    data.AdditionalData = GetNetworkLogAdditionalInfor(buffer);
                }
                else
                {
                    // Returns null so GenerateLogsModels filters this row out.
                    return null;
                }
            }
            return data;
        }

        /// <summary>
        /// Cuts the command name at the first "REQ" and encodes it as the 25-byte command field,
        /// then appends the rest of the string as data bytes.
        /// </summary>
        private byte[] NormalizeLogStringToByteArray(string logString)
        {
            //Search REQ and get end index command
            int reqIndex = logString.IndexOf("REQ");

            if (reqIndex != -1)
            {
                // Example: for "ABC_REQ0102", REQ starts at index 4, the command is "ABC_REQ" (end
                // index 7) and "0102" becomes the data part.
                int cmdEndIndex = reqIndex + 3;
                List<byte> result = new List<byte>();

                string cmd = logString.Substring(0, cmdEndIndex);
                result.AddRange(ByteConverter.ConvertStringToByteArray(cmd, 25));

                if (logString.Length > cmdEndIndex)
                {
                    string dataStr = logString.Substring(cmdEndIndex, logString.Length - cmdEndIndex);
                    // The version request splits its data into a 4-character numeric part and a
                    // text part; its data after REQ must have at least 4 characters, or Substring
                    // throws.
                    if (cmd == "WELVINIA_VER_VERSIONINFO_REQ")
                    {
                        //Version data bytes
                        string firstPartStr = dataStr.Substring(0, 4);
                        string secondPartStr = dataStr.Substring(4);
                        result.AddRange(ByteConverter.ConvertNumberStringToByte(firstPartStr));
                        result.AddRange(ByteConverter.ConvertStringToByteArray(secondPartStr, secondPartStr.Length));
                    }
                    else
                    {
                        // Data for every other command is read entirely as a number string.
                        result.AddRange(ByteConverter.ConvertNumberStringToByte(dataStr));
                    }
                }

                return result.ToArray();
            }
            // A string with no REQ gives null, which makes the caller drop the entry.
            return null;
        }

        /// <summary>
        /// Decodes the re-encoded bytes back into a readable line using the request command that
        /// matches the logged command.
        /// </summary>
        private string GetNetworkLogAdditionalInfor(byte[] additionalInfoBytes)
        {
            //Return the defauil value
            string result = "";
            //Check log data which was defined on the device
            if (additionalInfoBytes.Length >= 27)
            {
                CommandLogData commandLogInfo = CommandLogData.PasteLNetworkLogData(additionalInfoBytes);
                RequestCommandFactory commandFactory = new RequestCommandFactory();
                // The command string and action parsed from the bytes select which request command
                // decodes the data.
                RequestCommand commandLog = (RequestCommand)commandFactory.CreateCommand(commandLogInfo.CommandString, commandLogInfo.CommandAction);

                if (commandLog != null)
                {
                    result = commandLog.GetLogStringFromBinraryData(additionalInfoBytes);
                }
            }

            return result;
        }

        /// <summary>
        /// Header and rows use the same comma separator, and fields are appended as-is without
        /// quoting.
        /// </summary>
        private string CreateCSVTextFile(ObservableCollection<WELVINIALogsModel> data)
        {
            StringBuilder fileBuilder = new StringBuilder();
            fileBuilder.AppendLine(Resources.LabelSN + seperator + Resources.Date + seperator + Resources.Time + seperator + Resources.Classification + seperator + Resources.Content + seperator + Resources.AdditionalData);
            foreach (var item in data)
            {
                StringBuilder lineString = new StringBuilder();
                lineString.Append(item.ID);
                lineString.Append(seperator);
                // In these custom formats "/" and ":" are the current culture's date and time
                // separators, so the text can differ between cultures.
                lineString.Append(item.Datetime.ToString(@"yyyy/MM/dd"));
                lineString.Append(seperator);
                lineString.Append(item.Time.ToString(@"HH:mm:ss"));
                lineString.Append(seperator);
                lineString.Append(item.Classification);
                lineString.Append(seperator);
                lineString.Append(item.Content);
                lineString.Append(seperator);
                lineString.Append(item.AdditionalData);
                fileBuilder.AppendLine(lineString.ToString());
            }
            return fileBuilder.ToString();
        }
    }

    /// <summary>
    /// A node of the code tree; Childs is typed as the base class, so one list holds D, F or
    /// additional codes depending on the level.
    /// </summary>
    public abstract class LogCode : BindableBase
    {
        public virtual string Key { get; set; }
        public virtual string Name { get; set; }
        public List<LogCode> Childs { get; set; }

    }

    public class KLogCode : LogCode
    {

    }

    public class DLogCode : LogCode
    {

    }

    /// <summary>
    /// An F code whose Key may be a "～" range; Index picks the number shown after its name.
    /// </summary>
    public class FLogCode : LogCode
    {
    	private string name;
    	
		/// <summary>
		/// Only the getter adds the suffix; the stored name stays plain.
		/// </summary>
		public override string Name
		{
			get 
			{
				string indexSubname = "";
				// Example: name "Jingle", Index 3 gives "Jingle3"; Index 0 with RangeMax 24 gives
				// "Jingle" plus the resource "none" text; any other case gives "Jingle" alone.
				if (Index > 0)
				{
					indexSubname = Index.ToString();
				}
				else 
					if (Index == 0 && RangeMax == 24)
					{
						indexSubname = Resources.None;
					} 
				
				return name + indexSubname; 
			}
			set 
			{
				SetProperty(ref name, value, "Name");
			}
		}
	
		private int index;
    	public int Index
    	{
    		set 
    		{
    			SetProperty(ref index, value, "Index");
    		} 
    		
    		get 
    		{
    			return index;
    		}
    	}
    	
        /// <summary>
        /// Besides storing the key, the setter fills the range whenever the value contains "～".
        /// </summary>
        public override string Key
		{
        	get
        	{
        		return base.Key;
        	}
			set
			{
				base.Key = value;
            	// Example: "1～24" splits into "1" and "24", setting RangeMin 1 and RangeMax 24; a
            	// key without "～" leaves both at 0.
            	if (value.Contains("～"))
            	{
            		string[] indexes = value.Split('～');
            		if (indexes.Length > 1)
            		{
            			RangeMin = Convert.ToInt16(indexes[0]);
            			RangeMax = Convert.ToInt16(indexes[1]);
            		}
            	}
			}
		}
        
        /// <summary>
        /// Set only by the Key setter and both 0 until a range key is assigned.
        /// </summary>
        public int RangeMin { get; private set; }
        public int RangeMax { get; private set; }
    }

    public class AdditionalCode : LogCode
    {

    }
}
