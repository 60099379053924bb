/*
 * Runs the App's network, environment and log models against DMRUnitStandIn servers started inside
 * the tests, then reads saved values straight from the exe configuration file. The field
 * initialisers record four appSettings values before any test changes them. Dispose writes those
 * values back, removes keys that were absent before, and deletes the temp folder. The xUnit
 * collection attribute runs these tests one at a time with the other members of the
 * "DevicePT340.Instance" collection, because the log test changes the device that
 * DeviceFactory.CreateDevice() returns.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using DeviceStandIn;
using WELVINIA.App.Model;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure.Converter;
using WELVINIA.Infrastructure.Utilities;
using WELVINIA.Infrastructure.Utilities.Network;
using Xunit;

namespace WELVINIA.Tests
{
    /// <summary>
    /// The App's network, environment and logs jobs through their models (the ViewModels and views are WPF),
    /// against the unit's stand-in hosted in-process. Saved settings are read back from the configuration
    /// file: Mono's ConfigurationManager.AppSettings does not reload after a save.
    /// </summary>
    [Collection("DevicePT340.Instance")]
    public class AppMainTests : IDisposable
    {
        private static readonly string[] Keys = { "DMRIPAddr", "DMRTCPPort", "SDDriver", "RootDataFolder" };
        /// <summary>
        /// Saved runs over the static Keys array during field initialisation, and a null records
        /// that the key was absent.
        /// </summary>
        private readonly string[] saved = Keys.Select(Saved).ToArray();
        private readonly string dir = Path.Combine(Path.GetTempPath(), "welvinia-app-" + Guid.NewGuid().ToString("N"));

        public AppMainTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            System.Configuration.Configuration file = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            for (int i = 0; i < Keys.Length; i++)
            {
                // The key is removed first so that Add never meets an existing key; keys that were
                // absent at the start stay removed.
                file.AppSettings.Settings.Remove(Keys[i]);
                if (saved[i] != null)
                {
                    file.AppSettings.Settings.Add(Keys[i], saved[i]);
                }
            }
            file.Save(ConfigurationSaveMode.Full);
            Directory.Delete(dir, true);
        }

        private static string Saved(string key)
        {
            // Each call opens the file again, so it sees what was saved to disk since the last
            // call.
            KeyValueConfigurationElement element = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings[key];
            return element == null ? null : element.Value;
        }

        [Fact]
        public void NetworkSetting_TestConnectionThenSaveToTheConfiguration()
        {
            // the screen's Load reads AppSettings, which the test host cannot set: the model is taken without it
            WELVINIANetworkSettingModel model = (WELVINIANetworkSettingModel)FormatterServices.GetUninitializedObject(typeof(WELVINIANetworkSettingModel));
            using (DMRUnitStandIn standIn = new DMRUnitStandIn(0, (byte)ModelDevice.PT340, "admin", "admin"))
            {
                Assert.True(model.Connect("127.0.0.1", standIn.Port));
                model.onSaveCommand("127.0.0.1", standIn.Port);
                Assert.Equal("127.0.0.1", Saved("DMRIPAddr"));
                Assert.Equal(standIn.Port.ToString(), Saved("DMRTCPPort"));
            }

            // Port 0 yields a free port and the listener is stopped at once, so nothing listens
            // there and Connect must return false.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int closedPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Assert.False(model.Connect("127.0.0.1", closedPort));
        }

        [Fact]
        public void EnvironmentSetting_SavesTheSDDriveAndLibraryFolder()
        {
            WELVINIAEnvironemtSettingModel model = new WELVINIAEnvironemtSettingModel();
            // Both values are checked by reading the configuration file, not the model.
            model.Setting.SDDriver = "F:\\";
            model.Setting.RootFolder = dir;
            model.Save();

            Assert.Equal("F:\\", Saved("SDDriver"));
            Assert.Equal(dir, Saved("RootDataFolder"));
        }

        [Fact]
        public void Logs_DownloadDecodedThenExportCSVAndOpenASavedLog()
        {
            using (DMRUnitStandIn standIn = new DMRUnitStandIn(0, (byte)ModelDevice.PT340, "admin", "admin"))
            {
                // Pointing the configured device at this server is how WELVINIALogsModel's
                // download reaches it.
                Device device = DeviceFactory.CreateDevice();
                device.IP = "127.0.0.1";
                device.Port = standIn.Port;
                device.UserName = "admin";
                device.Password = "admin";

                // the stand-in has logged this session's SEED and HASHCOMP
                WELVINIALogsModel logs = new WELVINIALogsModel();
                Assert.Equal(Result.OK, logs.DownloadSetting(""));
                Assert.Equal(new[] { 1, 2 }, logs.LogsModels.Select(p => p.ID));
                Assert.All(logs.LogsModels, p => Assert.Equal("ネットワーク", p.Classification));
                Assert.All(logs.LogsModels, p => Assert.Equal("通信コマンド 受信", p.Content));
                // AdditionalData holds the command name, a newline, and then the command's fields,
                // starting with SEED.
                Assert.StartsWith("WELVINIA_CERTIF_SEED_REQ" + Environment.NewLine + "SEED ", logs.LogsModels[0].AdditionalData);

                string csv = Path.Combine(dir, "log.csv");
                logs.Save(csv);
                string text = File.ReadAllText(csv, Encoding.GetEncoding("shift_jis"));
                // The CSV opens with a header row that joins the resource labels with commas.
                Assert.StartsWith(string.Join(",", Resources.LabelSN, Resources.Date, Resources.Time, Resources.Classification, Resources.Content, Resources.AdditionalData), text);
                // Each row splits Datetime into a yyyy/MM/dd column and an HH:mm:ss column.
                Assert.Contains(logs.LogsModels[0].Datetime.ToString("yyyy/MM/dd") + "," + logs.LogsModels[0].Datetime.ToString("HH:mm:ss") + ",ネットワーク,通信コマンド 受信,WELVINIA_CERTIF_SEED_REQ", text);
            }

            // a saved log (*.plg): date, one record (K 11, D 3, F 0: a play command), checksum, unit
            byte[] record = ByteConverter.ConvertInt16ToByteArray(2024)
                .Concat(new byte[] { 5, 6, 7, 8, 9, 11, 3, 0, 0 })
                .Concat(ByteConverter.ConvertStringToByteArray("WELVINIA_CHG_CHGSOUND_REQ" + "0000010200", 53)).ToArray();
            // The unit ID is used twice: in the checksum input and as the last two bytes of the
            // file.
            short unit = DeviceFactory.CreateDevice().ID;
            byte[] content = new byte[] { 24, 5, 6, 7, 8, 9 }.Concat(record).ToArray();
            // The file is laid out as the content, then the checksum over the content and unit,
            // then the unit ID.
            byte[] file = content.Concat(CheckSumGenerator.CalculateCheckSum(CheckSumGenerator.CreateData4DRMChecksum(content, unit)))
                .Concat(ByteConverter.ConvertInt16ToByteArray(unit)).ToArray();
            string plg = Path.Combine(dir, "log.plg");
            File.WriteAllBytes(plg, file);

            WELVINIALogsModel opened = new WELVINIALogsModel();
            opened.Load(plg);
            WELVINIALogsModel row = opened.LogsModels.Single();
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), row.Datetime);
            Assert.Equal("通信コマンド 受信", row.Content);
            Assert.StartsWith("WELVINIA_CHG_CHGSOUND_REQ", row.AdditionalData);

            // a cut file is refused with the error the screen shows as a log-file error
            File.WriteAllBytes(plg, content);
            Assert.Throws<ArgumentException>(() => opened.Load(plg));
        }
    }
}
