/*
 * Maps a model ID to a device object. The parameterless overload reads the ID from a new
 * WELVINIAConfiguration and, like the byte overload, returns the shared Instance of the matching
 * model. The overload taking a Device instead builds a new object of the model named by that
 * input's ID. In all three overloads, PT340 is the fallback for any ID that matches no case.
 */
using WELVINIA.Infrastructure.Configuration;
using System;

namespace WELVINIA.Framework.Domain
{
    public class DeviceFactory
    {
        public static Device CreateDevice()
        {
            IDMRConfiguration configuration = new WELVINIAConfiguration();
            // Converts the configured UnitModelID to an int, which is compared against the byte
            // values of ModelDevice; a value matching no case falls through to PT340.
            int deviceId = Convert.ToInt32(configuration.UnitModelID);
            switch (deviceId)
            {
                case (byte)ModelDevice.PT340:
                    return DevicePT340.Instance;

                case (byte)ModelDevice.PT330:
                    return DevicePT330.Instance;

                case (byte)ModelDevice.DP320:
                    return DeviceDP320.Instance;

                default:
                    return DevicePT340.Instance;
            }
        }

        public static Device CreateDevice(byte deviceId)
        {
            switch (deviceId)
            {
                case (byte)ModelDevice.PT340:
                    return DevicePT340.Instance;

                case (byte)ModelDevice.PT330:
                    return DevicePT330.Instance;

                case (byte)ModelDevice.DP320:
                    return DeviceDP320.Instance;

                default:
                    return DevicePT340.Instance;
            }
        }

        /// <summary>
        /// Unlike the other two overloads, this returns a new instance on every call, built from
        /// the input, so the caller gets an object separate from the shared Instance.
        /// </summary>
        public static Device CreateDevice(Device input)
        {
            switch (input.ID)
            {
                case (byte)ModelDevice.PT340:
                    return new DevicePT340(input);

                case (byte)ModelDevice.PT330:
                    return new DevicePT330(input);

                case (byte)ModelDevice.DP320:
                    return new DeviceDP320(input);

                default:
                    return new DevicePT340(input);
            }
        }
    }
}
