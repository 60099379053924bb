/*
 * Roots a folder at the Libraries directory under the user's roaming application data, and takes
 * its display name from localized resources instead of from the path.
 */
using WELVINIA.Framework.Resources;
using WELVINIA.Framework.Resources.Properties;
using System;
using System.IO;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    public class WELVINIAMyLibrary : WELVINIAFolder
    {
        public override string Name
        {
           get
           {
               return WELVINIA.Framework.Resources.Properties.Resources.MyLibrary;
           }
        }

        public override string Path
        {
            get
            {
                // GetFolderPath returns the path without a trailing separator, so the leading
                // backslash of the appended part supplies it.
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\Windows\\Libraries";
            }
        }
    }
}
