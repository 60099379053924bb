/*
 * Parses a binary network log record and classifies it. A record is read as a 25-byte command
 * name, a request class byte, a return code byte and parameter bytes. The request commands' log
 * formatters call PasteLNetworkLogData and build text from CommandString, ReturnCode and
 * Parameter. CommandAction is computed on each read from CommandString and RequestClass rather
 * than stored.
 */
using System;
using System.Linq;

using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Utilities;

namespace WELVINIA.Framework.Network.Command
{
    /// <summary>
    /// Template for header of Log data
    /// </summary>
    public class CommandLogData
    {
        /// <summary>
        /// Command String
        /// </summary>
        public string CommandString { get; set; }

        /// <summary>
        /// Request
        /// </summary>
        public byte RequestClass
        { get; set; }

        /// <summary>
        /// CommandAction
        /// </summary>
        public CommandAction CommandAction
        {
            get 
            {
                // The listed commands map to None whatever their class byte. For any other
                // command, class 0 means Upload, 1 means Download, and any other value, such as 2,
                // means None.
                if (CommandString == CommandPairs.WELVINIA_CERTIF_SEED.RequestCommandString
                    || CommandString == CommandPairs.WELVINIA_CERTIF_HASHCOMP.RequestCommandString
                    || CommandString == CommandPairs.WELVINIA_SD_WAVSTATUS.RequestCommandString
                    || CommandString == CommandPairs.WELVINIA_SOUND_SDCHECK.RequestCommandString
                    || CommandString == CommandPairs.WELVINIA_SOUND_DEL.RequestCommandString
                    || CommandString == CommandPairs.WELVINIA_EVENT_LOGDATA.RequestCommandString
                    || CommandString == CommandPairs.WELVINIA_VER_VERSIONINFO.RequestCommandString
                    || CommandString == CommandPairs.WELVINIA_STAT_GETSTATUS.RequestCommandString
                    || CommandString == CommandPairs.WELVINIA_CHG_CHGPRGR.RequestCommandString
                    || CommandString == CommandPairs.WELVINIA_CHG_CHGSOUND.RequestCommandString)
                {
                    return CommandAction.None;
                }
                else
                {
                    if (RequestClass == 0)
                    {
                        return CommandAction.Upload;
                    }
                    else if (RequestClass == 1)
                    {
                        return CommandAction.Download;
                    }
                    else
                    {
                        return CommandAction.None;
                    }
                }
                
            }
        }
        /// <summary>
        /// Return Value
        /// </summary>
        public byte ReturnCode
        { get; set; }

        /// <summary>
        /// Parameter for Header
        /// </summary>
        public byte[] Parameter
        { get; set; }

        /// <summary>
        /// Make LogData form WELVINIA Network Log Data
        /// </summary>
        /// <param name="logData">Log Data from WELVINIA Network Command</param>
        /// <returns>Log data Header</returns>
        public static CommandLogData PasteLNetworkLogData(byte[] logData)
        {
            CommandLogData result = null;

            // Records shorter than LOG_HEADER_LENGTH return null rather than throwing.
            if (logData.Length >= CommandSetting.LOG_HEADER_LENGTH)
            {
                result = new CommandLogData();
                // The bytes are copied into a MemoryStream so a BinaryReader can take the fields
                // in order; disposing the stream ends the reader's use.
                using (System.IO.MemoryStream mem = new System.IO.MemoryStream())
                {
                    mem.Write(logData, 0, logData.Length);
                    mem.Position = 0;
                    System.IO.BinaryReader br = new System.IO.BinaryReader(mem);

                    // Trailing '0' characters (the digit, not NUL) are trimmed, so a name read as
                    // ABC000 comes back as ABC.
                    result.CommandString = ByteConverter.ConvertByteArrayToString(br.ReadBytes(25)).TrimEnd('0');
                    result.RequestClass = br.ReadByte();
                    result.ReturnCode = br.ReadByte();
                    // Parameter takes logData.Length - LOG_HEADER_LENGTH bytes, starting right
                    // after the 27 bytes already read; ReadBytes returns fewer if the stream ends
                    // first.
                    result.Parameter = br.ReadBytes(logData.Length - CommandSetting.LOG_HEADER_LENGTH);
                }
            }

            return result;
        }

        /// <summary>
        /// Make LogData form WELVINIA Network Log Data
        /// </summary>
        /// <param name="logData">Log Data from WELVINIA Network Command</param>
        /// <returns>Log data Header</returns>
        public static CommandLogData PasteLNetworkLogData(byte[] logData, int parameterSize)
        {
            CommandLogData result = null;

            // A record without room for parameterSize bytes after the header returns null.
            if (logData.Length >= CommandSetting.LOG_HEADER_LENGTH + parameterSize)
            {
                result = new CommandLogData();
                using (System.IO.MemoryStream mem = new System.IO.MemoryStream())
                {

                    mem.Write(logData, 0, logData.Length);
                    mem.Position = 0;
                    System.IO.BinaryReader br = new System.IO.BinaryReader(mem);

                    result.CommandString = ByteConverter.ConvertByteArrayToString(br.ReadBytes(25)).TrimEnd('0');
                    result.RequestClass = br.ReadByte();
                    result.ReturnCode = br.ReadByte();
                    // A tail exactly parameterSize long is read as is, and a longer tail is read
                    // whole. For example, LOG_HEADER_LENGTH + 5 bytes with parameterSize 2 yields
                    // 5 parameter bytes.
                    if ((logData.Length - CommandSetting.LOG_HEADER_LENGTH) == parameterSize)
                    {
                        result.Parameter = br.ReadBytes(parameterSize);
                    }
                    else if ((logData.Length - CommandSetting.LOG_HEADER_LENGTH) > 0)
                    {
                        result.Parameter = br.ReadBytes(logData.Length - CommandSetting.LOG_HEADER_LENGTH);
                    }
                }
            }

            return result;
        }
    }
}
