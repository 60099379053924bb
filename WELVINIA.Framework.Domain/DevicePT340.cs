/*
 * Keeps one shared PT340 device, built on first use from the configured IP address and TCP port
 * with an empty login; the public constructor copies another device's connection settings under
 * the PT340 ID.
 */
namespace WELVINIA.Framework.Domain
{
    /// <summary>
    /// DMR unit model PT340
    /// </summary>
    public class DevicePT340 : Device
    {
        private static DevicePT340 instance;

        /// <summary>
        /// The device shared by all screens.
        /// </summary>
        public static DevicePT340 Instance
        {
            get
            {
                if (instance == null)
                {
                    // Made once, so later configuration changes do not reach it.
                    instance = new DevicePT340();
                }
                return instance;
            }
        }

        private DevicePT340()
            : base((byte)ModelDevice.PT340, "PT340")
        {
        }

        /// <summary>
        /// Keeps input's IP, port and login; ID becomes 0 and name "PT340".
        /// </summary>
        public DevicePT340(Device input)
            : base((byte)ModelDevice.PT340, "PT340", input)
        {
        }
    }
}
