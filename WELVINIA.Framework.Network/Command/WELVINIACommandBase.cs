using System;

using WELVINIA.Framework.Network.Domain;
using WELVINIA.Framework.Domain;
using WELVINIA.Framework.Domain.Setting;

namespace WELVINIA.Framework.Network.Command 
{
    /// <summary>
    /// Template for Request/Response command
    /// </summary>
    public abstract class WELVINIACommandBase
    {
        /// <summary>
        /// Header of Request/Response Messasge
        /// </summary>
        public abstract WELVINIAHeaderBaseClass Header { get; }

        /// <summary>
        /// Data  of Request/Response Messasge
        /// </summary>
        public abstract byte[] Data { get; set; }

        /// <summary>
        /// Construct / Make data for the Request/Response Messasge by using Setting date and additional device information
        /// </summary>
        /// <param name="device">WELVINIA Device information</param>
        /// <param name="setting">Setting data</param>
        public abstract void Construct(Device device=null, WELVINIASettingBaseClass setting=null);

        /// <summary>
        /// Assuming that request/Response command has data.It's mean there is at least a setting data there
        /// to assign to Data property
        /// </summary>
        public bool HasData { get; set; }

        /// <summary>
        /// Setting data type that expect when construct command
        /// </summary>
        public virtual Type ExpectedSettingType
        {
            get 
            {
                // Base type default. Subclasses that carry data override this so
                // IsCorrectInputSetting can check the setting.
                return typeof(WELVINIASettingBaseClass);
            }
        }

        /// <summary>
        /// Check if input setting is correct type of Expected Setting type
        /// </summary>
        /// <param name="setting">Setting data</param>
        /// <returns></returns>
        public virtual bool IsCorrectInputSetting(WELVINIASettingBaseClass setting)
        {
            bool result = true;
            if(HasData)
            {
                // The match is exact, so a subclass of the expected type is rejected. A null
                // setting throws here when HasData is true.
                result = ((setting.GetType() == this.ExpectedSettingType) );
            }
            else
            {
                // Commands without data accept any setting, including null, because Construct does
                // not use it.
                result = true;
            }

            return result;
        }
    }
}
