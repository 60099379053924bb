/*
 * Copies the SD driver and root data folder between a WELVINIAEnvironmentSetting and a shared
 * configuration store. Save writes Setting into the configuration and Load reads the values back.
 * Both accept only a null path; any other path throws NotSupportedException.
 */
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Infrastructure.Configuration;
using WELVINIA.Infrastructure.Utilities;
using System;
namespace WELVINIA.App.Model
{
    public class WELVINIAEnvironemtSettingModel : IDMRFile
    {
        /// <summary>
        /// Static, so every instance of this model reads and writes the same configuration object.
        /// </summary>
        private static IDMRConfiguration configuration = new WELVINIAConfiguration();
        public WELVINIAEnvironmentSetting Setting { get; set; }

        public WELVINIAEnvironemtSettingModel()
        {
            Setting = new WELVINIAEnvironmentSetting();
        }

        public void Save(string fullPath = null)
        {
            try
            {
                if (fullPath == null)
                {
                    // The SD driver is stored in the configuration as text, so it is converted
                    // with ToString when saved.
                    configuration.SDDriver = Setting.SDDriver.ToString();
                    configuration.RootDataFolder = Setting.RootFolder;
                }
                else
                {
                    throw new NotSupportedException();
                }

            }
            catch
            {
                throw;
            }
        }

        public void Load(string fullPath = null)
        {
            try
            {
                if (fullPath == null)
                {
                    Setting.RootFolder = configuration.RootDataFolder;
                    Setting.SDDriver = configuration.SDDriver;
                }
                else
                {
                    throw new NotSupportedException();
                }

            }
            catch 
            {
                throw;
            }
        }
    }
}
