using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.AudioSetting;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Command;
using WELVINIA.Framework.Network.Command.Request;
using WELVINIA.Framework.Network.Command.Request.Download;
using WELVINIA.Framework.Network.Client;
using WELVINIA.Framework.Network.Domain.Constant;
using WELVINIA.Framework.Network.Domain.Exception;
using WELVINIA.Framework.Network.Session;
using WELVINIA.Infrastructure.Converter;
using Xunit;

namespace WELVINIA.Tests
{
    /// <summary>
    /// The network part (002): sessions built as the App builds them, against the DMR unit's stand-in
    /// hosted in-process on a free port.
    /// </summary>
    public class NetworkTests : IDisposable
    {
        private const string User = "admin";
        private const string Password = "secret";

        private readonly DMRUnitStandIn standIn = new DMRUnitStandIn(0, (byte)ModelDevice.PT340, User, Password);
        private readonly Device device;

        public NetworkTests()
        {
            device = DeviceFactory.CreateDevice(DevicePT340.Instance);
            device.IP = "127.0.0.1";
            device.Port = standIn.Port;
            device.UserName = User;
            device.Password = Password;
        }

        public void Dispose()
        {
            standIn.Dispose();
        }

        private WELVINIASession Session()
        {
            return new WELVINIASession(device.UserName, device.Password, device);
        }

        /// <summary>
        /// Transactions are indexed in the order they were added. A wrong T fails here with a cast
        /// exception.
        /// </summary>
        private static T Output<T>(WELVINIASession session, int index) where T : WELVINIASettingBaseClass
        {
            return (T)session.Transactions[index].OutputSetting;
        }

        [Fact]
        public void Login_SeedAndHash_WrongPasswordRefused()
        {
            // WELVINIAUnitInfoModel: the versions, after SEED and HASHCOMP
            WELVINIASession session = Session();
            session.AddTransaction(CommandPairs.WELVINIA_VER_VERSIONINFO, CommandAction.REQUEST);
            // Process performs the login before the queued transaction, so a zero result also
            // shows that the SEED and HASHCOMP exchange passed.
            session.Process();
            Assert.Equal(0, session.Transactions[0].ExecutionResult);
            Assert.Equal("01.00.00", Output<WELVINIAVersionInfoSetting>(session, 0).APLVersion);

            WELVINIASession wrong = new WELVINIASession(User, "wrong", device);
            wrong.AddTransaction(CommandPairs.WELVINIA_VER_VERSIONINFO, CommandAction.REQUEST);
            // Only the password differs from the session above, so the login hash check fails and
            // Process throws before any version data arrives.
            Assert.Throws<HashValueMismatchingException>(() => wrong.Process());
        }

        [Fact]
        public void UnitErrors_IgnoredOnlyWhenAsked_SDCapacityCheckedBeforeSending()
        {
            // WELVINIARemoteControlModel.LoadData ignores the unit's errors (but 4, 5, 7): no program data uploaded yet
            WELVINIASession load = Session();
            // With throwing off, a unit error is stored in ExecutionResult and the remaining
            // transactions still run. This is why the status request below still returns output.
            load.IsThrowNetworkException = false;
            load.AddTransaction(CommandPairs.WELVINIA_FILE_PRGDATA, CommandAction.RESPONSE);
            load.AddTransaction(CommandPairs.WELVINIA_STAT_GETSTATUS, CommandAction.REQUEST);
            load.Process();
            Assert.Equal(new byte[] { UnitNetworkIFExecptionFactory.DATA_ERROR, 0 }, load.Transactions.Select(t => t.ExecutionResult));
            Assert.NotNull(load.Transactions[1].OutputSetting);
            Assert.Null(UnitNetworkIFExecptionFactory.GetExceptionOnError(0));

            WELVINIASession strict = Session();
            strict.AddTransaction(CommandPairs.WELVINIA_FILE_PRGDATA, CommandAction.RESPONSE);
            // The same failing transaction with the default setting throws DataErrorException
            // instead of recording the result.
            Assert.Throws<DataErrorException>(() => strict.Process());

            // WELVINIASessionAudioUploading: a WAV larger than the SD card's free space is not sent
            string wav = Path.Combine(Path.GetTempPath(), "NetworkTests-" + Guid.NewGuid().ToString("N") + ".wav");
            AudioLibraryTests.WriteWav(wav, 8000, 1, 8, 0.1);
            // The capacity is set smaller than the WAV file, so the SDCHECK upload transaction,
            // which runs before the sound-source write, throws NotEnoughSDMemoryException.
            standIn.Unit.SDCardCapacity = 100;
            WELVINIASession upload = new WELVINIASessionAudioUploading(device.UserName, device.Password, device);
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SDCHECK, CommandAction.UPLOAD, null);
            upload.AddTransaction(CommandPairs.WELVINIA_SOUND_SOURCE, CommandAction.WRITE,
                new WELVINIASoundSourceSetting(new DMRSDMessage(new WELVINIAAudioFile { Name = "big.wav", Path = wav }, 1)));
            Assert.Throws<NotEnoughSDMemoryException>(() => upload.Process());
            Assert.False(File.Exists(Path.Combine(standIn.Unit.SDCardFolder, "MSG001.wav")));
            File.Delete(wav);
        }

        /// <summary>
        /// Queues a command followed by a status request and a volume request, and returns the
        /// status output at index 1.
        /// </summary>
        private WELVINIAProgramExecutionStatusSetting RemoteControl(CommandPair command, CommandAction action, WELVINIASettingBaseClass setting)
        {
            // WELVINIARemoteControlModel: the command, then the status and the volume
            WELVINIASession session = Session();
            session.AddTransaction(command, action, setting);
            session.AddTransaction(CommandPairs.WELVINIA_STAT_GETSTATUS, CommandAction.REQUEST);
            session.AddTransaction(CommandPairs.WELVINIA_EQU_VOLUMESET, CommandAction.RESPONSE);
            session.Process();
            return Output<WELVINIAProgramExecutionStatusSetting>(session, 1);
        }

        [Fact]
        public void EventLog_NetworkRecordsDecoded()
        {
            RemoteControl(CommandPairs.WELVINIA_CHG_CHGSOUND, CommandAction.REQUEST,
                new WELVINIAControlPlaybackStatusSetting { PlaybackStatus = 0, AudioSourceKind = 3, AudioSourceID = 2 });
            WELVINIASession session = Session();
            session.AddTransaction(CommandPairs.WELVINIA_EQU_TCPIP, CommandAction.ACTION_GET);
            // The log output is read from index 1, after the TCPIP transaction.
            session.AddTransaction(CommandPairs.WELVINIA_EVENT_LOGDATA, CommandAction.Get, null);
            session.Process();

            // WELVINIALogsModel: records K 11, D 3, F 0; command up to "REQ" in 25 bytes, then the number string
            var decoded = Output<WELVINIALogDataSetting>(session, 1).LogDatas
                .Where(l => l.LogDataKNo == 11 && l.LogDataDNo == 3 && l.LogDataFNo == 0)
                .Select(l =>
                {
                    // The text up to and including "REQ" is the command name, padded into 25
                    // bytes; the rest is a number string. For a text that starts with
                    // WELVINIA_CHG_CHGSOUND_REQ, IndexOf gives 22 and end gives 25, so the whole
                    // name fills the 25 bytes exactly.
                    int end = l.AdditionalInfor.IndexOf("REQ") + 3;
                    byte[] bytes = ByteConverter.ConvertStringToByteArray(l.AdditionalInfor.Substring(0, end), 25)
                        .Concat(ByteConverter.ConvertNumberStringToByte(l.AdditionalInfor.Substring(end))).ToArray();
                    // The rebuilt bytes give a header with a command string and an action. Records
                    // for which the factory returns null are dropped two lines below.
                    CommandLogData header = CommandLogData.PasteLNetworkLogData(bytes);
                    RequestCommand command = (RequestCommand)new RequestCommandFactory().CreateCommand(header.CommandString, header.CommandAction);
                    // The same bytes are rendered back into the log text that the App shows.
                    return new { command, text = command == null ? null : command.GetLogStringFromBinraryData(bytes) };
                }).Where(d => d.command != null).ToList();

            // Expects the CHGSOUND request sent by RemoteControl above, with source kind 3, source
            // ID 2 and playback 0.
            Assert.Contains(decoded, d => d.text == "WELVINIA_CHG_CHGSOUND_REQ" + Environment.NewLine + "再生音源データ ORG2\u008D再生制御 再生");
            Assert.Contains(decoded, d => d.command is TCPIPDownloadRequestCommand && d.text.EndsWith("ポート番号" + standIn.Port));
        }

        /// <summary>
        /// Sends one request through DMRTCPClient to a unit that answers with the given action, and returns
        /// what the client handed on, or the exception that ended the send.
        /// </summary>
        private static object SendTo(Action<NetworkStream> unit, string receivingFilePath = null)
        {
            // Port 0 lets the system choose a free port. The real port is read from LocalEndpoint
            // after Start.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The server accepts one connection and reads the client's request. It then lets the
            // unit action write, and the using block closes the connection as soon as that action
            // returns, which is what the closing case depends on.
            var server = Task.Run(() =>
            {
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    NetworkStream stream = peer.GetStream();
                    stream.Read(new byte[64], 0, 64);
                    unit(stream);
                }
            });
            var client = new DMRTCPClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, 1000);
            object result = null;
            // A normal response stores the bytes; an exception caught in the send task overwrites
            // result instead.
            client.ResponseHandler += bytes => result = bytes;
            // The send runs on its own task, so a hung client fails the assert after 30 seconds
            // instead of blocking the test run.
            var send = Task.Run(() =>
            {
                client.Connect();
                try { client.Send(new byte[64], null, receivingFilePath, null); }
                catch (Exception e) { result = e; }
            });
            Assert.True(send.Wait(30000), "the send did not end");
            client.Disconnect();
            listener.Stop();
            // The client is disconnected and the listener stopped before the server task is
            // awaited, with a timeout so it cannot hang.
            server.Wait(30000);
            return result;
        }

        [Fact]
        public void Client_HeaderInPiecesRead_UnitClosingBeforeTheDataTimesOut()
        {
            // The response is a 64-byte header followed by 6 bytes of data. Byte 32 announces
            // those 6 bytes, and the last data byte is non-zero, so equality also proves the data
            // was read to the end.
            byte[] response = new byte[64 + 6];
            response[0] = (byte)'A';
            response[32] = 6;
            response[69] = 9;
            // the unit's header arrives in two pieces
            Assert.Equal(response, SendTo(unit =>
            {
                // 10 bytes, a 300 ms pause, then the other 60: the client has to keep reading
                // until the header is complete.
                unit.Write(response, 0, 10);
                Thread.Sleep(300);
                unit.Write(response, 10, response.Length - 10);
            }));

            // the unit closes the connection after 2 of the 6 bytes of data it announced, into memory or a file
            Action<NetworkStream> closing = unit => unit.Write(response, 0, 66);
            Assert.IsType<TimeoutException>(SendTo(closing));
            string file = Path.Combine(Path.GetTempPath(), "NetworkTests-" + Guid.NewGuid().ToString("N"));
            // With a receiving path, the data goes to a file instead of memory, and the short read
            // still ends in a TimeoutException.
            Assert.IsType<TimeoutException>(SendTo(closing, file));
            File.Delete(file);
        }
    }
}
