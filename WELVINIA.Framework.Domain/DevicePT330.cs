/*
 * Keeps one shared PT330 device, built on first use from the configured IP address and TCP port
 * with an empty login; the public constructor copies another device's connection settings under
 * the PT330 ID.
 */
namespace WELVINIA.Framework.Domain
{
    /// <summary>
    /// DMR unit model PT330
    /// </summary>
    public class DevicePT330 : Device
    {
        private static DevicePT330 instance;

        /// <summary>
        /// The device shared by all screens.
        /// </summary>
        public static DevicePT330 Instance
        {
            get
            {
                if (instance == null)
                {
                    // Made once, so later configuration changes do not reach it.
                    instance = new DevicePT330();
                }
                return instance;
            }
        }

        private DevicePT330()
            : base((byte)ModelDevice.PT330, "PT330")
        {
        }

        /// <summary>
        /// Keeps input's IP, port and login; ID becomes 1 and name "PT330".
        /// </summary>
        public DevicePT330(Device input)
            : base((byte)ModelDevice.PT330, "PT330", input)
        {
        }
    }
}
