/*
 * Roots a folder at the current user's Favorites special folder, resolved again on every read, and
 * names it after the last segment of that path.
 */
using WELVINIA.Framework.Resources;
using WELVINIA.Framework.Resources.Properties;
using System;
using System.IO;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    public class WELVINIAFavourites : WELVINIAFolder
    {
        public override string Path
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
            }
        }

        public override string Name
        {
            get
            {
                // DirectoryInfo only parses the path here, so the folder need not exist for Name
                // to return its last segment.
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
