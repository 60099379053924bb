/*
 * Turns a reply's command string plus the action kind into a new reply telegram. CreateCommand
 * switches on CommandAction first, then walks an if-chain comparing the string with each
 * CommandPairs entry's ResponseCommandString. The first match returns a new instance, and no match
 * returns null. The same string can yield different classes depending on the action, so callers
 * must pass the action that fits the exchange.
 */
namespace WELVINIA.Framework.Network.Command.Response
{
    using WELVINIA.Framework.Network.Command.Response.Download;
    using WELVINIA.Framework.Network.Command.Response.Upload;
    using WELVINIA.Framework.Network.Domain.Constant;
    using System;

    /// <summary>
    /// 応答電文のインスタンスを作るクラスです。
    /// </summary>
    public class ResponseCommandFactory : AbstractCommandFactory
    {
        /// <summary>
        /// 電文番号と動作種別より、応答電文のインスタンスを取得します。
        /// </summary>
        /// <param name="commandString">電文番号</param>
        /// <param name="action">動作種別</param>
        /// <returns>応答電文のインスタンス</returns>
        public override WELVINIACommandBase CreateCommand(string commandString, CommandAction action)
        {
            // The action picks the branch before any string is compared. For example, the DNS
            // response string gives DNSDownloadResponseCommand under Download and
            // DNSUploadResponseCommand under Upload, and null under None, which has no DNS entry.
            switch (action)
            {
                // Download holds twelve checks, each returning a class derived from
                // DownloadResponseCommand among those shown, so these replies all carry a data
                // part.
                case CommandAction.Download:
                    // string.Equals(string) compares ordinally and case-sensitively, so any extra
                    // or differently cased characters prevent a match. A null commandString throws
                    // NullReferenceException here and in the first check of the other two
                    // branches.
                    if (commandString.Equals(CommandPairs.WELVINIA_EQU_DNS.ResponseCommandString))
                    {
                        // Each call allocates a new object, so no returned telegram is shared
                        // between callers.
                        return new DNSDownloadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_NTP.ResponseCommandString))
                    {
                        return new NTPDownloadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_SET.ResponseCommandString))
                    {
                        return new EquipmentSettingsDownloadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_TCPIP.ResponseCommandString))
                    {
                        return new TCPIPDownloadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_UNITADDR.ResponseCommandString))
                    {
                        return new UnitAddressDownloadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE.ResponseCommandString))
                    {
                        return new AudioSourceSettingDataDownloadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_FILE_SYSTEMSET.ResponseCommandString))
                    {
                        return new SystemSettingDataDownloadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_FILE_PRGDATA.ResponseCommandString))
                    {
                        return new ProgramDataDownloadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_FILE_PRGTODAYDATA.ResponseCommandString))
                    {
                        return new TodayProgramDownloadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_SOUND_SOURCE.ResponseCommandString))
                    {
                        // The sound source string maps here to AudioSourceDownloadResponseCommand
                        // and under Upload to AudioSourceUploadResponseCommand; deletion uses the
                        // separate WELVINIA_SOUND_DEL string under None.
                        return new AudioSourceDownloadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_VOLUMESET.ResponseCommandString))
                    {
                        return new VolumeDownloadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_USERINFO.ResponseCommandString))
                    {
                        return new UserInforDownloadResponseCommand();
                    }
                    // This is reached when none of the twelve Download strings matched; callers
                    // get null rather than an exception and must check for it.
                    return null;
                // Upload covers the same twelve strings as Download plus
                // WELVINIA_CHG_PRGTODAYDATA, thirteen in all, each mapping to a class named for
                // upload.
                case CommandAction.Upload:
                    // Upload replies derived from UploadResponseCommand are built with HasData
                    // false, so they need no setting in Construct.
                    if (commandString.Equals(CommandPairs.WELVINIA_EQU_DNS.ResponseCommandString))
                    {
                        return new DNSUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_NTP.ResponseCommandString))
                    {
                        return new NTPUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_SET.ResponseCommandString))
                    {
                        return new EquipmentSettingUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_TCPIP.ResponseCommandString))
                    {
                        return new TCPIPUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_UNITADDR.ResponseCommandString))
                    {
                        return new UnitAddressUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE.ResponseCommandString))
                    {
                        return new AudioSourceSettingDataUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_FILE_SYSTEMSET.ResponseCommandString))
                    {
                        return new SystemSettingDataUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_FILE_PRGDATA.ResponseCommandString))
                    {
                        return new ProgramDataUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_FILE_PRGTODAYDATA.ResponseCommandString))
                    {
                        // WELVINIA_FILE_PRGTODAYDATA leads here, while the similar
                        // WELVINIA_CHG_PRGTODAYDATA leads to
                        // ReplaceTodayProgramUploadResponseCommand below.
                        return new TodayProgramUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_SOUND_SOURCE.ResponseCommandString))
                    {
                        return new AudioSourceUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_VOLUMESET.ResponseCommandString))
                    {
                        return new VolumeUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_CHG_PRGTODAYDATA.ResponseCommandString))
                    {
                        // WELVINIA_CHG_PRGTODAYDATA is checked only in this branch, so under
                        // Download or None it yields null.
                        return new ReplaceTodayProgramUploadResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EQU_USERINFO.ResponseCommandString))
                    {
                        return new UserInforUploadResponseCommand();
                    }
                    // Null for an upload string that matched none of the thirteen checks.
                    return null;
                // None handles the ten replies tied to neither upload nor download: seed,
                // run-number change, hash check, SD card check, log data, version info, status,
                // playback control, audio list and delete.
                case CommandAction.None:
                    if (commandString.Equals(CommandPairs.WELVINIA_CERTIF_SEED.ResponseCommandString))
                    {
                        return new SeedResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_CHG_CHGPRGR.ResponseCommandString))
                    {
                        // The change reply (WELVINIA_CHG_CHGPRGR) has no data part, while the
                        // status reply below (WELVINIA_STAT_GETSTATUS) has one, so they are kept
                        // under distinct strings.
                        return new ProgramExecutionStatusChangeResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_CERTIF_HASHCOMP.ResponseCommandString))
                    {
                        return new HashCheckResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_SOUND_SDCHECK.ResponseCommandString))
                    {
                        return new SDCardCapacityCheckResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_EVENT_LOGDATA.ResponseCommandString))
                    {
                        // LogDataResponseCommand turns HasData on, so building it through
                        // Construct needs a setting.
                        return new LogDataResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_VER_VERSIONINFO.ResponseCommandString))
                    {
                        return new VersionInfoDataResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_STAT_GETSTATUS.ResponseCommandString))
                    {
                        return new ProgramExecutionStatusResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_CHG_CHGSOUND.ResponseCommandString))
                    {
                        return new AudioSourcePlaybackControlResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_SD_WAVSTATUS.ResponseCommandString))
                    {
                        return new AudioSourceInfoListResponseCommand();
                    }
                    else if (commandString.Equals(CommandPairs.WELVINIA_SOUND_DEL.ResponseCommandString))
                    {
                        // The delete reply shares its setting type with the audio source transfer
                        // replies but carries no data part.
                        return new DeleteAudioSourceResponseCommand();
                    }
                    // Null when none of the ten None strings matched.
                    return null;
                // Any other CommandAction value, including one cast from an integer outside the
                // enum, returns null without reading the string, so a null commandString does not
                // throw here.
                default:
                    return null;
            }
        }
    }
}
