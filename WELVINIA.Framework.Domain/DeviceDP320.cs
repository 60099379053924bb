namespace WELVINIA.Framework.Domain
{
    /// <summary>
    /// DMR unit model DP320
    /// </summary>
    public class DeviceDP320 : Device
    {
        private static DeviceDP320 instance;

        /// <summary>
        /// The device shared by all screens.
        /// </summary>
        public static DeviceDP320 Instance
        {
            // Created on first read. Every later read returns the same object, so changes made to
            // it are seen by all screens.
            get
            {
                if (instance == null)
                {
                    instance = new DeviceDP320();
                }
                return instance;
            }
        }

        private DeviceDP320()
            : base((byte)ModelDevice.DP320, "DP320")
        {
        }

        /// <summary>
        /// Makes a DP320 from a device of any model, keeping its address, port and login.
        /// </summary>
        public DeviceDP320(Device input)
            : base((byte)ModelDevice.DP320, "DP320", input)
        {
        }

        /// <summary>
        /// Time of the unit clock. Nothing reads it from the unit, so it is the PC clock (no shift of the log times).
        /// </summary>
        public System.DateTime UnitStartTime
        {
            // DateTime.Now is local time and is read again on every access.
            get { return System.DateTime.Now; }
        }
    }
}
