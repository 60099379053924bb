/*
 * Maps a protocol command string and an action to a new request command object. CreateCommand
 * switches on the action first, so one string can yield a download, upload or plain request class
 * depending on the action. Inside each branch it compares the string with the CommandPairs request
 * strings in turn and returns a fresh instance for the first match. An unmatched string, or an
 * action without a case, returns null, so callers must check the result before using it.
 */
using WELVINIA.Framework.Network.Command.Request.Download;
using WELVINIA.Framework.Network.Command.Request.Upload;
using WELVINIA.Framework.Network.Domain.Constant;

namespace WELVINIA.Framework.Network.Command.Request
{
    /// <summary>
    /// 要求コマンドファクトリクラスです。
    /// </summary>
    public class RequestCommandFactory : AbstractCommandFactory
    {
        /// <summary>
        /// プロトコル文字列から要求コマンドオブジェクトを生成する。
        /// </summary>
        /// <param name="commandString">プロトコル文字列</param>
        /// <param name="action">コマンドの区分</param>
        /// <returns>要求コマンドオブジェクト</returns>
        public override WELVINIACommandBase CreateCommand(string commandString, CommandAction action)
        {
            // Actions other than Download, Upload and None skip the switch and reach the null
            // return without reading commandString. In the three handled cases, a null
            // commandString throws NullReferenceException, because Equals is called on it.
            switch (action)
            {
                // ダウンロード要求コマンドを生成する。
                case CommandAction.Download:
                    {
                        // string.Equals compares ordinally and is case-sensitive, so the input
                        // must match the CommandPairs text exactly. For example, the
                        // WELVINIA_EQU_TCPIP string gives TCPIPDownloadRequestCommand here and
                        // TCPIPUploadRequestCommand under Upload.
                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_DNS.RequestCommandString))
                            return new DNSDownloadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_NTP.RequestCommandString))
                            return new NTPDownloadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_SET.RequestCommandString))
                            return new EquipmentSettingsDownloadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_TCPIP.RequestCommandString))
                            return new TCPIPDownloadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_UNITADDR.RequestCommandString))
                            return new UnitAddressDownloadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_SOUND_SOURCE.RequestCommandString))
                            return new AudioSourceDownloadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_FILE_SYSTEMSET.RequestCommandString))
                            return new SystemSettingDataDownloadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_FILE_PRGDATA.RequestCommandString))
                            return new ProgramDataDownloadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_FILE_PRGTODAYDATA.RequestCommandString))
                            return new TodayProgramDownloadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE.RequestCommandString))
                            return new AudioSourceSettingDataDownloadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_VOLUMESET.RequestCommandString))
                            return new VolumeDownloadRequestCommand();

                        // This branch has no check for WELVINIA_CHG_PRGTODAYDATA, so that string
                        // with Download returns null. Only the Upload branch maps it.
                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_USERINFO.RequestCommandString))
                            return new UserInfoDownloadRequestCommand();
                            
                        // break leaves the switch and goes to the final null return. The other
                        // action branches are never tried.
                        break;
                    }

                // アップロード要求コマンドを生成する。
                case CommandAction.Upload:
                    {
                        // The first eleven checks follow the Download branch in the same order,
                        // pairing each read class with its write class. New pairs should be added
                        // to both branches.
                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_DNS.RequestCommandString))
                            return new DNSUploadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_NTP.RequestCommandString))
                            return new NTPUploadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_SET.RequestCommandString))
                            return new EquipmentSettingsUploadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_TCPIP.RequestCommandString))
                            return new TCPIPUploadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_UNITADDR.RequestCommandString))
                            return new UnitAddressUploadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_SOUND_SOURCE.RequestCommandString))
                            return new AudioSourceUploadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_FILE_SYSTEMSET.RequestCommandString))
                            return new SystemSettingDataUploadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_FILE_PRGDATA.RequestCommandString))
                            return new ProgramDataUploadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_FILE_PRGTODAYDATA.RequestCommandString))
                            return new TodayProgramUploadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_FILE_SOUNDRESOUCE.RequestCommandString))
                            return new AudioSourceSettingDataUploadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_VOLUMESET.RequestCommandString))
                            return new VolumeUploadRequestCommand();

                        // This mapping exists only for uploads. It creates the today-program
                        // replace request, whose log text shows the program number sent back.
                        if (commandString.Equals(CommandPairs.WELVINIA_CHG_PRGTODAYDATA.RequestCommandString))
                            return new ReplaceTodayProgramUploadRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EQU_USERINFO.RequestCommandString))
                            return new UserInfoUploadRequestCommand();

                        break;
                    }

                // None maps ten strings that are neither download nor upload requests, among them
                // the seed and hash authentication pair, the status, log and SD-capacity queries,
                // and the sound control requests.
                case CommandAction.None:
                    {
                        // A string sent with the wrong action, such as WELVINIA_CERTIF_SEED with
                        // Download, matches nothing in that branch and returns null.
                        if (commandString.Equals(CommandPairs.WELVINIA_CERTIF_SEED.RequestCommandString))
                            return new SeedRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_CHG_CHGPRGR.RequestCommandString))
                            return new ProgramExecutionStatusChangeRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_CERTIF_HASHCOMP.RequestCommandString))
                            return new HashCheckRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_SOUND_SDCHECK.RequestCommandString))
                            return new SDCardCapacityCheckRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_EVENT_LOGDATA.RequestCommandString))
                            return new LogDataRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_VER_VERSIONINFO.RequestCommandString))
                            return new VersionInfoDataRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_STAT_GETSTATUS.RequestCommandString))
                            return new ProgramExecutionStatusRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_CHG_CHGSOUND.RequestCommandString))
                            return new AudioSourcePlaybackControlRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_SD_WAVSTATUS.RequestCommandString))
                            return new AudioSourceInfoListRequestCommand();

                        if (commandString.Equals(CommandPairs.WELVINIA_SOUND_DEL.RequestCommandString))
                            return new DeleteAudioSourceRequestCommand();

                        break;
                    }
            }

            // A non-null string with no match returns null rather than throwing.
            return null;
        }
    }
}
