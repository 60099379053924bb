/*
 * Holds one CommandPair per protocol command. Each pair's request string is the field's name plus
 * "_REQ" and its response string is the name plus "_RES". Response command classes write the
 * response string into the 32-byte header command field through ConvertStringToByteArray, which
 * pads with NUL or cuts to the length. Since these strings are the bytes sent in the header,
 * renaming a string changes the protocol and not just the code.
 */
namespace WELVINIA.Framework.Network.Domain.Constant
{
    /// <summary>
    /// Commands of the WELVINIA network protocol
    /// </summary>
    public static class CommandPairs
    {
        /// <summary>
        /// The response string here is "WELVINIA_CERTIF_SEED_RES", 24 characters, well within the
        /// 32-byte field.
        /// </summary>
        public static readonly CommandPair WELVINIA_CERTIF_SEED = new CommandPair("WELVINIA_CERTIF_SEED");
        public static readonly CommandPair WELVINIA_CERTIF_HASHCOMP = new CommandPair("WELVINIA_CERTIF_HASHCOMP");
        public static readonly CommandPair WELVINIA_EQU_SET = new CommandPair("WELVINIA_EQU_SET");
        public static readonly CommandPair WELVINIA_EQU_DNS = new CommandPair("WELVINIA_EQU_DNS");
        public static readonly CommandPair WELVINIA_EQU_NTP = new CommandPair("WELVINIA_EQU_NTP");
        public static readonly CommandPair WELVINIA_EQU_TCPIP = new CommandPair("WELVINIA_EQU_TCPIP");
        /// <summary>
        /// Read by UnitAddressUploadResponseCommand for its header command.
        /// </summary>
        public static readonly CommandPair WELVINIA_EQU_UNITADDR = new CommandPair("WELVINIA_EQU_UNITADDR");
        public static readonly CommandPair WELVINIA_EQU_USERINFO = new CommandPair("WELVINIA_EQU_USERINFO");
        public static readonly CommandPair WELVINIA_EQU_VOLUMESET = new CommandPair("WELVINIA_EQU_VOLUMESET");
        /// <summary>
        /// Read by VersionInfoDataResponseCommand, which gives "WELVINIA_VER_VERSIONINFO_RES", 28
        /// characters.
        /// </summary>
        public static readonly CommandPair WELVINIA_VER_VERSIONINFO = new CommandPair("WELVINIA_VER_VERSIONINFO");
        public static readonly CommandPair WELVINIA_FILE_SYSTEMSET = new CommandPair("WELVINIA_FILE_SYSTEMSET");
        public static readonly CommandPair WELVINIA_FILE_PRGDATA = new CommandPair("WELVINIA_FILE_PRGDATA");
        /// <summary>
        /// The longest response strings are this one and WELVINIA_FILE_SOUNDRESOUCE, 30 characters
        /// each. Both fit the 32-byte command field, so none is cut. A new name longer than 28
        /// characters would make its "_RES" string exceed 32 and lose its end.
        /// </summary>
        public static readonly CommandPair WELVINIA_FILE_PRGTODAYDATA = new CommandPair("WELVINIA_FILE_PRGTODAYDATA");
        public static readonly CommandPair WELVINIA_FILE_SOUNDRESOUCE = new CommandPair("WELVINIA_FILE_SOUNDRESOUCE");
        /// <summary>
        /// A separate command from WELVINIA_FILE_PRGTODAYDATA, with its own strings.
        /// </summary>
        public static readonly CommandPair WELVINIA_CHG_PRGTODAYDATA = new CommandPair("WELVINIA_CHG_PRGTODAYDATA");
        public static readonly CommandPair WELVINIA_CHG_CHGPRGR = new CommandPair("WELVINIA_CHG_CHGPRGR");
        public static readonly CommandPair WELVINIA_CHG_CHGSOUND = new CommandPair("WELVINIA_CHG_CHGSOUND");
        public static readonly CommandPair WELVINIA_STAT_GETSTATUS = new CommandPair("WELVINIA_STAT_GETSTATUS");
        public static readonly CommandPair WELVINIA_EVENT_LOGDATA = new CommandPair("WELVINIA_EVENT_LOGDATA");
        public static readonly CommandPair WELVINIA_SD_WAVSTATUS = new CommandPair("WELVINIA_SD_WAVSTATUS");
        public static readonly CommandPair WELVINIA_SOUND_SDCHECK = new CommandPair("WELVINIA_SOUND_SDCHECK");
        public static readonly CommandPair WELVINIA_SOUND_DEL = new CommandPair("WELVINIA_SOUND_DEL");
        public static readonly CommandPair WELVINIA_SOUND_SOURCE = new CommandPair("WELVINIA_SOUND_SOURCE");
    }
}
