/*
 * Roots a folder at the user's profile directory, and shows as its name the display name of the
 * current user account rather than the folder name.
 */
using System;
using System.DirectoryServices.AccountManagement;

namespace WELVINIA.Framework.Domain.AudioSetting
{
    public class WELVINIAMyProfile : WELVINIAFolder
    {
        public override string Path
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            }
        }

        public override string Name
        {
            get
            {
                // The account is looked up again on every read of Name.
                UserPrincipal currentUser = UserPrincipal.Current;
                return currentUser.DisplayName;
            }
        }
    }
}
