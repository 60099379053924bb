/*
 * Shows the unit's version information on its own tab. The parent builds this with the
 * parameterless constructor and assigns VersionInfo through an object initializer. The setter
 * notifies the view. The tab title comes from resources and does not depend on the data.
 */
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Resources.Properties;
using WELVINIA.Infrastructure;
using WELVINIA.Infrastructure.MessageBox;


namespace WELVINIA.App.ViewModel.UnitSetting
{
    class WELVINIAVersionUnitViewModel : WorkspaceViewModel
    {
        #region Binding
        private WELVINIAVersionInfoSetting versionInfo;
        public override string DisplayName
        {
            get
            {
                return Resources.TabNameVersionInfo;
            }
        }
        public WELVINIAVersionInfoSetting VersionInfo
        {
            set
            {
                SetProperty(ref versionInfo, value, "VersionInfo");
            }
            get
            {
                return versionInfo;
            }
        }
        #endregion
        #region constructor
        public WELVINIAVersionUnitViewModel()
        {

        }
        #endregion
    }
}
