using System.Collections.Generic;
using System.IO;
using WELVINIA.Infrastructure.Configuration;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    /// <summary>
    /// Creates the folders of the audio library.
    /// </summary>
    public static class FolderFactory
    {
        /// <summary>
        /// The disks of the PC that are ready (children of My Computer).
        /// </summary>
        public static IList<WELVINIADisk> GetAllExternalDiskes()
        {
            List<WELVINIADisk> disks = new List<WELVINIADisk>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Drives that are not ready, such as an empty removable drive, are skipped because
                // their RootDirectory cannot be read.
                if (drive.IsReady)
                {
                    disks.Add(new WELVINIADisk
                    {
                        Name = drive.Name,
                        Path = drive.RootDirectory.FullName
                    });
                }
            }

            return disks;
        }

        /// <summary>
        /// The library folder set in the configuration (RootDataFolder).
        /// </summary>
        public static WELVINIAFolder GetDefaultLibraryFolder()
        {
            IDMRConfiguration configuration = new WELVINIAConfiguration();
            string path = configuration.RootDataFolder;
            return new WELVINIAFolder
            {
                Name = string.IsNullOrEmpty(path) ? string.Empty : new DirectoryInfo(path).Name,
                Path = path
            };
        }
    }
}
