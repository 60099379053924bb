// STAND-IN for the DMR unit (PT340 / PT330 / DP320): the device cannot be had here.
// The unit's settings, state, SD card and event log, changed by the commands it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Header;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Utilities;
using Codes = WELVINIA.Framework.Network.Domain.Exception.UnitNetworkIFExecptionFactory;

namespace DeviceStandIn
{
    /// <summary>
    /// Stand-in for the DMR unit: answers each request and keeps what the requests change.
    /// </summary>
    public class DMRUnit
    {
        /// <summary>
        /// Login state of one connection
        /// </summary>
        public class Login
        {
            public int Seed;
            public bool LoggedIn;
            public short ConfirmationCode;
        }

        private const int LogCapacity = 1000;

        private readonly object sync = new object();
        private readonly Random random = new Random();
        private readonly byte[] macAddress = { 0x00, 0x1B, 0x2C, 0x3D, 0x4E, 0x5F };
        private readonly string version = "01.00.00";

        // settings as last uploaded (request command string → packed data)
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        // fixed sizes of uploaded settings
        private readonly Dictionary<string, int> uploadSizes = new Dictionary<string, int>
        {
            { CommandPairs.WELVINIA_EQU_SET.RequestCommandString, 26 },
            { CommandPairs.WELVINIA_EQU_DNS.RequestCommandString, 33 },
            { CommandPairs.WELVINIA_EQU_NTP.RequestCommandString, 258 },
            { CommandPairs.WELVINIA_EQU_TCPIP.RequestCommandString, 2 },
            { CommandPairs.WELVINIA_EQU_UNITADDR.RequestCommandString, 1 },
            { CommandPairs.WELVINIA_EQU_USERINFO.RequestCommandString, 128 },
            { CommandPairs.WELVINIA_FILE_SYSTEMSET.RequestCommandString, 364 },
        };
        // settings that end with [pad][checksum][device ID]
        private readonly string[] checkedFiles =
        {
            CommandPairs.WELVINIA_FILE_SYSTEMSET.RequestCommandString,
            CommandPairs.WELVINIA_FILE_PRGDATA.RequestCommandString,
            CommandPairs.WELVINIA_FILE_PRGTODAYDATA.RequestCommandString,
            CommandPairs.WELVINIA_FILE_SOUNDRESOUCE.RequestCommandString,
        };
        private readonly List<byte[]> log = new List<byte[]>();

        private string userName;
        private string password;
        private byte volumeLevel = 25;
        private byte executionStatus = 1;
        private byte programID;
        private string programName = "";
        private byte playbackStatus = 1;
        private byte sourceKind;
        private byte sourceID;

        /// <summary>
        /// Unit type ID (0 PT340, 1 PT330, 2 DP320)
        /// </summary>
        public byte Model { get; private set; }

        /// <summary>
        /// Folder standing for the SD card
        /// </summary>
        public string SDCardFolder { get; private set; }

        /// <summary>
        /// Size of the SD card in bytes
        /// </summary>
        public long SDCardCapacity { get; set; }

        public DMRUnit(byte model, string userName, string password, int port)
        {
            this.Model = model;
            this.userName = userName;
            this.password = password;
            this.SDCardCapacity = 1L << 30;
            this.SDCardFolder = Path.Combine(Path.GetTempPath(), "DeviceStandIn-SD-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.SDCardFolder);

            // factory settings, packed by the project's own setting classes
            files[CommandPairs.WELVINIA_EQU_SET.RequestCommandString] = new WELVINIAEquipmentUploadSetting
            {
                DHCPSetting = 0,
                IPAddress = new IPAddressBytes("127.0.0.1"),
                SubnetMask = new IPAddressBytes("255.0.0.0"),
                DefaultGateway = new IPAddressBytes("127.0.0.1"),
                DefaultCommunicationSpeed = 0
            }.Pack();
            files[CommandPairs.WELVINIA_EQU_DNS.RequestCommandString] = new DMRDNSSetting
            {
                DNSMode = 0,
                PrimaryAddress = new IPAddressBytes("127.0.0.1"),
                SecondaryAddress = new IPAddressBytes("")
            }.Pack();
            files[CommandPairs.WELVINIA_EQU_NTP.RequestCommandString] = new DMRNTPSetting { NTPServerAddress = "127.0.0.1", Port = 123 }.Pack();
            files[CommandPairs.WELVINIA_EQU_TCPIP.RequestCommandString] = new DMRTCPSetting { Port = port }.Pack();
            files[CommandPairs.WELVINIA_EQU_UNITADDR.RequestCommandString] = new WELVINIAUnitAddressSetting { UnitAddressNo = 1 }.Pack();
            files[CommandPairs.WELVINIA_EQU_USERINFO.RequestCommandString] = new WELVINIAUserInfoSetting { UserID = userName, Password = password }.Pack();
        }

        /// <summary>
        /// Answer one request: response header and data
        /// </summary>
        public byte[] Handle(Login login, RequestHeader request, byte[] body)
        {
            string command = ByteConverter.ConvertByteArrayToString(request.Command);
            byte[] data = new byte[0];
            byte[] logParameter = body.Length <= 8 ? body : new byte[0];
            byte returnCode;

            lock (sync)
            {
                if (request.TypeOfUnit != Model)
                {
                    returnCode = Codes.TYPE_OF_UNIT_ERROR;
                }
                else if (command == CommandPairs.WELVINIA_CERTIF_SEED.RequestCommandString)
                {
                    login.LoggedIn = false;
                    login.Seed = random.Next();
                    data = ByteConverter.ConvertInt32ToByteArray(login.Seed);
                    logParameter = data;
                    returnCode = 0;
                }
                else if (command == CommandPairs.WELVINIA_CERTIF_HASHCOMP.RequestCommandString)
                {
                    byte[] expected = HashGenerator.CalculateHashForIntSeed(login.Seed, userName, password);
                    login.LoggedIn = expected.SequenceEqual(body);
                    returnCode = login.LoggedIn ? (byte)0 : Codes.HASH_VALUE_MISMATCHING;
                }
                else if (!login.LoggedIn)
                {
                    returnCode = Codes.NON_AUTHENTICATED;
                }
                else if (request.ClientConfirmationCode != login.ConfirmationCode)
                {
                    returnCode = Codes.CLIENT_CONFIRM_CODE_MISMATCHING;
                }
                else
                {
                    try
                    {
                        returnCode = Execute(command, request.RequestClass, body, ref data, ref logParameter);
                    }
                    catch (Exception)
                    {
                        // data the setting classes refuse
                        data = new byte[0];
                        returnCode = Codes.DATA_ERROR;
                    }
                }

                if (login.LoggedIn)
                {
                    // a new confirmation code with every response
                    login.ConfirmationCode = (short)random.Next(1, short.MaxValue);
                }
                AddNetworkLog(command, request.RequestClass, returnCode, logParameter);
            }

            ResponseHeader response = new ResponseHeader();
            response.Command = ByteConverter.ConvertStringToByteArray(command.Replace("_REQ", "_RES"), 32);
            response.SizeOfData = data.Length;
            response.ReturnCode = returnCode;
            response.ClientConfirmationCode = login.ConfirmationCode;
            return response.Pack().Concat(data).ToArray();
        }

        private byte Execute(string command, byte requestClass, byte[] body, ref byte[] data, ref byte[] logParameter)
        {
            if (command == CommandPairs.WELVINIA_EQU_SET.RequestCommandString && requestClass == 1)
            {
                data = macAddress.Concat(files[command]).ToArray();
                return 0;
            }
            if (uploadSizes.ContainsKey(command) || checkedFiles.Contains(command))
            {
                byte result = StoreOrLoad(command, requestClass, body, ref data);
                if (result == 0 && requestClass == 0 && command == CommandPairs.WELVINIA_EQU_USERINFO.RequestCommandString)
                {
                    // the new login takes effect
                    WELVINIAUserInfoSetting userInfo = new WELVINIAUserInfoSetting(body);
                    userName = userInfo.UserID;
                    password = userInfo.Password;
                }
                if (data.Length <= 8 && requestClass == 1)
                {
                    logParameter = data;
                }
                return result;
            }
            if (command == CommandPairs.WELVINIA_EQU_VOLUMESET.RequestCommandString)
            {
                if (requestClass == 0)
                {
                    if (body.Length != 1 || body[0] > 50)
                    {
                        return Codes.DATA_ERROR;
                    }
                    volumeLevel = body[0];
                    return 0;
                }
                data = new byte[] { volumeLevel, 0 };
                logParameter = data;
                return 0;
            }
            if (command == CommandPairs.WELVINIA_VER_VERSIONINFO.RequestCommandString)
            {
                byte[] text = ByteConverter.ConvertStringToByteArray(version, 8);
                data = text.Concat(text).Concat(text).ToArray();
                return 0;
            }
            if (command == CommandPairs.WELVINIA_STAT_GETSTATUS.RequestCommandString)
            {
                data = new[] { executionStatus, programID }
                    .Concat(ByteConverter.ConvertStringToByteArray(programName, 16))
                    .Concat(new[] { playbackStatus, sourceKind, sourceID }).ToArray();
                logParameter = new[] { executionStatus, programID, playbackStatus, sourceKind, sourceID };
                return 0;
            }
            if (command == CommandPairs.WELVINIA_CHG_PRGTODAYDATA.RequestCommandString)
            {
                if (body.Length != 1 || body[0] > 24)
                {
                    return Codes.DATA_ERROR;
                }
                programID = body[0];
                programName = FindProgramName(programID);
                return 0;
            }
            if (command == CommandPairs.WELVINIA_CHG_CHGPRGR.RequestCommandString)
            {
                if (body.Length != 1 || body[0] > 1)
                {
                    return Codes.DATA_ERROR;
                }
                executionStatus = body[0];
                return 0;
            }
            if (command == CommandPairs.WELVINIA_CHG_CHGSOUND.RequestCommandString)
            {
                if (body.Length != 3 || body[0] > 4 || body[2] > 1)
                {
                    return Codes.DATA_ERROR;
                }
                if (body[2] == 0 && (body[0] == 1 || body[0] == 4) && !File.Exists(SDFilePath(body[0], body[1])))
                {
                    return Codes.NO_AUDIO_SOURCE_IN_SD_CARD;
                }
                sourceKind = body[0];
                sourceID = body[1];
                playbackStatus = body[2];
                return 0;
            }
            if (command == CommandPairs.WELVINIA_EVENT_LOGDATA.RequestCommandString)
            {
                DateTime now = DateTime.Now;
                byte[] date = { (byte)(now.Year - 2000), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second };
                byte[] content = date.Concat(log.SelectMany(record => record)).ToArray();
                byte[] frame = CheckSumGenerator.CreateData4DRMChecksum(content, Model);
                data = content.Concat(CheckSumGenerator.CalculateCheckSum(frame)).Concat(ByteConverter.ConvertInt16ToByteArray(Model)).ToArray();
                logParameter = date;
                return 0;
            }
            if (command == CommandPairs.WELVINIA_SD_WAVSTATUS.RequestCommandString)
            {
                byte kind = (byte)(Model == (byte)ModelDevice.PT330 ? 4 : 1);
                data = new byte[Model == (byte)ModelDevice.PT330 ? 2 : 255];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = (byte)(File.Exists(SDFilePath(kind, (byte)(i + 1))) ? 0 : 2);
                }
                return 0;
            }
            if (command == CommandPairs.WELVINIA_SOUND_SDCHECK.RequestCommandString)
            {
                data = BitConverter.GetBytes(SDCardCapacity - UsedSpace());
                logParameter = data;
                return 0;
            }
            if (command == CommandPairs.WELVINIA_SOUND_DEL.RequestCommandString && body.Length == 2)
            {
                string path = SDFilePath(body[0], body[1]);
                if (!File.Exists(path))
                {
                    return Codes.NO_AUDIO_SOURCE_IN_SD_CARD;
                }
                File.Delete(path);
                return 0;
            }
            if (command == CommandPairs.WELVINIA_SOUND_SOURCE.RequestCommandString)
            {
                return requestClass == 0 ? StoreSound(body, ref logParameter) : LoadSound(body, ref data);
            }
            return Codes.ILLEGAL_COMMAND;
        }

        /// <summary>
        /// Upload: keep the setting. Download: return it as last uploaded.
        /// </summary>
        private byte StoreOrLoad(string command, byte requestClass, byte[] body, ref byte[] data)
        {
            if (requestClass == 0)
            {
                int size;
                if (uploadSizes.TryGetValue(command, out size) && body.Length != size)
                {
                    return Codes.DATA_SIZE_ERROR;
                }
                if (checkedFiles.Contains(command))
                {
                    byte[] frame = body.Length % 2 != 0 ? CheckSumGenerator.NormalizeDataWithChecksum(body, body.Length - 4) : body;
                    if (body.Length < 4 || !CheckSumGenerator.CheckCheckSum(frame))
                    {
                        return Codes.CHECKSUM_ERROR;
                    }
                }
                files[command] = body;
                return 0;
            }
            if (requestClass == 1 && body.Length == 0)
            {
                // nothing stored yet: no data
                return files.TryGetValue(command, out data) ? (byte)0 : Codes.DATA_ERROR;
            }
            return Codes.ILLEGAL_COMMAND;
        }

        /// <summary>
        /// WAV upload: [kind][id][file][pad if odd][checksum 2]
        /// </summary>
        private byte StoreSound(byte[] body, ref byte[] logParameter)
        {
            if (body.Length < 4 || (body[0] != 1 && body[0] != 4))
            {
                return Codes.DATA_ERROR;
            }
            logParameter = new[] { body[0], body[1] };
            int length = body.Length - 4;
            // the pad byte of an odd-length file: the RIFF header gives the file length
            if (length >= 8 && BitConverter.ToInt32(body, 2 + 4) + 8 == length - 1)
            {
                length -= 1;
            }
            string path = SDFilePath(body[0], body[1]);
            long oldLength = File.Exists(path) ? new FileInfo(path).Length : 0;
            if (length > SDCardCapacity - UsedSpace() + oldLength)
            {
                return Codes.DATA_SIZE_ERROR;
            }
            byte[] file = new byte[length];
            Array.Copy(body, 2, file, 0, length);
            File.WriteAllBytes(path, file);
            byte[] sum = new CheckSumGenerator().CalculateCheckSum(path, new[] { body[0], body[1] });
            if (sum[0] != body[body.Length - 2] || sum[1] != body[body.Length - 1])
            {
                File.Delete(path);
                return Codes.CHECKSUM_ERROR;
            }
            return 0;
        }

        /// <summary>
        /// WAV download: [kind][id][file][checksum 2]
        /// </summary>
        private byte LoadSound(byte[] body, ref byte[] data)
        {
            if (body.Length != 2)
            {
                return Codes.DATA_SIZE_ERROR;
            }
            string path = SDFilePath(body[0], body[1]);
            if (!File.Exists(path))
            {
                return Codes.NO_AUDIO_SOURCE_IN_SD_CARD;
            }
            data = body.Concat(File.ReadAllBytes(path))
                .Concat(new CheckSumGenerator().CalculateCheckSum(path, new[] { body[0], body[1] })).ToArray();
            return 0;
        }

        private string SDFilePath(byte kind, byte id)
        {
            return Path.Combine(SDCardFolder, kind == 4 ? string.Format("SD{0}.wav", id) : string.Format("MSG{0:d3}.wav", id));
        }

        private long UsedSpace()
        {
            return Directory.GetFiles(SDCardFolder).Sum(path => new FileInfo(path).Length);
        }

        /// <summary>
        /// Name of a program in the program data as last uploaded
        /// (Int32 size, change time 3, count 1, programs: ID 1, name 16, steps Int16, 9 per step)
        /// </summary>
        private string FindProgramName(byte id)
        {
            byte[] programData;
            if (id > 0 && files.TryGetValue(CommandPairs.WELVINIA_FILE_PRGDATA.RequestCommandString, out programData))
            {
                int position = 8;
                for (int i = 0; i < programData[7]; i++)
                {
                    if (programData[position] == id)
                    {
                        return ByteConverter.ConvertByteArrayToString(programData.Skip(position + 1).Take(16).ToArray());
                    }
                    position += 19 + 9 * BitConverter.ToInt16(programData, position + 17);
                }
            }
            return "";
        }

        /// <summary>
        /// Event log record of a network command: K 11, D 3, F 0; info = command + number string of
        /// [request class][return code][parameters] (the version text as it is)
        /// </summary>
        private void AddNetworkLog(string command, byte requestClass, byte returnCode, byte[] parameter)
        {
            DateTime now = DateTime.Now;
            string info = command + ToNumberString(new[] { requestClass, returnCode });
            info += command == CommandPairs.WELVINIA_VER_VERSIONINFO.RequestCommandString ? version : ToNumberString(parameter);
            byte[] record = ByteConverter.ConvertInt16ToByteArray((short)now.Year)
                .Concat(new[] { (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second, (byte)11, (byte)3 })
                .Concat(ByteConverter.ConvertInt16ToByteArray(0))
                .Concat(ByteConverter.ConvertStringToByteArray(info, 53)).ToArray();
            log.Add(record);
            if (log.Count > LogCapacity)
            {
                log.RemoveAt(0);
            }
        }

        private static string ToNumberString(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// Remove the folder standing for the SD card
        /// </summary>
        public void RemoveSDCard()
        {
            lock (sync)
            {
                if (Directory.Exists(SDCardFolder))
                {
                    Directory.Delete(SDCardFolder, true);
                }
            }
        }
    }
}
