using System;
using System.Reflection;
using WELVINIA.Framework.Domain.Setting;
using WELVINIA.Framework.Network.Command.Response;

namespace WELVINIA.Framework.Network.Command
{
    /// <summary>
    /// Makes the setting that receives the data of a response
    /// </summary>
    public static class SettingFactory
    {
        /// <summary>
        /// Create the expected setting of the response command
        /// </summary>
        /// <param name="response">response command</param>
        /// <param name="input">setting of the request (may be null)</param>
        /// <returns>setting to unpack the response data</returns>
        public static WELVINIASettingBaseClass CreateSetting(ResponseCommand response, WELVINIASettingBaseClass input)
        {
            // The expected type needs a public constructor taking one WELVINIASettingBaseClass;
            // otherwise GetConstructor returns null and the next line throws
            // NullReferenceException. input may be null and is passed on as it is.
            ConstructorInfo constructor = response.ExpectedSettingType.GetConstructor(new Type[] { typeof(WELVINIASettingBaseClass) });
            return (WELVINIASettingBaseClass)constructor.Invoke(new object[] { input });
        }
    }
}
