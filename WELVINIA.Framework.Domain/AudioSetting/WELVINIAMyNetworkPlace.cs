/*
 * Roots a folder at the user's network shortcuts special folder, resolved again on every read, and
 * names it after the last segment of that path.
 */
using System;
using System.IO;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    public class WELVINIAMyNetworkPlace : WELVINIAFolder
    {
        public override string Path
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.NetworkShortcuts);
            }
        }

        public override string Name
        {
            get
            {
                // Only parses the path; the directory does not have to exist for Name to return
                // its last segment.
                DirectoryInfo directory = new DirectoryInfo(this.Path);
                if (directory != null)
                {
                    return directory.Name;
                }

                return string.Empty;
            }
        }
    }
}
