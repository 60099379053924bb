/*
 * Keeps each setting as a string in the appSettings section of the executable's configuration
 * file, the key equal to the property name. Reads go through ConfigurationManager.AppSettings;
 * each write opens the file, adds or updates the key, saves it and refreshes the cached section so
 * the next read sees the new value. A key missing from the file reads as null.
 */
using System.Configuration;

namespace WELVINIA.Infrastructure.Configuration
{
    /// <summary>
    /// The program's settings in the appSettings of its configuration file, one key per
    /// member name. Every set writes the file.
    /// </summary>
    public class WELVINIAConfiguration : IDMRConfiguration
    {
        public string UnitModelID
        {
            get { return GetValue("UnitModelID"); }
            set { SetValue("UnitModelID", value); }
        }

        public string DMRIPAddr
        {
            get { return GetValue("DMRIPAddr"); }
            set { SetValue("DMRIPAddr", value); }
        }

        public string DMRTCPPort
        {
            get { return GetValue("DMRTCPPort"); }
            set { SetValue("DMRTCPPort", value); }
        }

        public string OperationMode
        {
            get { return GetValue("OperationMode"); }
            set { SetValue("OperationMode", value); }
        }

        public string SDDriver
        {
            get { return GetValue("SDDriver"); }
            set { SetValue("SDDriver", value); }
        }

        public string SDDriverPath
        {
            get { return GetValue("SDDriverPath"); }
            set { SetValue("SDDriverPath", value); }
        }

        public string SDDriverAudioPath
        {
            get { return GetValue("SDDriverAudioPath"); }
            set { SetValue("SDDriverAudioPath", value); }
        }

        public string RootDataFolder
        {
            get { return GetValue("RootDataFolder"); }
            set { SetValue("RootDataFolder", value); }
        }

        public string AudioFolder
        {
            get { return GetValue("AudioFolder"); }
            set { SetValue("AudioFolder", value); }
        }

        public string ProgramFolder
        {
            get { return GetValue("ProgramFolder"); }
            set { SetValue("ProgramFolder", value); }
        }

        public string SystemFolder
        {
            get { return GetValue("SystemFolder"); }
            set { SetValue("SystemFolder", value); }
        }

        private static string GetValue(string key)
        {
            // Returns null when the key is not in the file.
            return ConfigurationManager.AppSettings[key];
        }

        private static void SetValue(string key, string value)
        {
            // Opened anew on each call, so setting several properties saves the file once per
            // property.
            System.Configuration.Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Adding when absent lets a setting missing from the file be created by its first
            // write.
            if (configuration.AppSettings.Settings[key] == null)
            {
                configuration.AppSettings.Settings.Add(key, value);
            }
            else
            {
                configuration.AppSettings.Settings[key].Value = value;
            }
            // Modified writes only the changed settings.
            configuration.Save(ConfigurationSaveMode.Modified);
            // Without this refresh AppSettings keeps its cached values and GetValue would return
            // the old value.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
