using System;
using WELVINIA.Infrastructure.Configuration;

namespace WELVINIA.Framework.Domain
{
    /// <summary>
    /// The DMR unit the program talks to: model, address and login.
    /// </summary>
    public abstract class Device
    {
        /// <summary>
        /// Create a device with the IP address and the TCP port of the configuration.
        /// </summary>
        /// <param name="id">unit type ID</param>
        /// <param name="name">model name</param>
        protected Device(byte id, string name)
        {
            // A new configuration object is read once here, so later configuration changes do not
            // reach a device that already exists.
            IDMRConfiguration configuration = new WELVINIAConfiguration();
            this.ID = id;
            this.Name = name;
            this.IP = configuration.DMRIPAddr;
            // Convert.ToInt32 throws when the configured port cannot be converted, so a bad port
            // setting makes device creation fail.
            this.Port = Convert.ToInt32(configuration.DMRTCPPort);
            // Login starts as empty text, never null.
            this.UserName = "";
            this.Password = "";
        }

        /// <summary>
        /// Copy a device.
        /// </summary>
        /// <param name="id">unit type ID</param>
        /// <param name="name">model name</param>
        /// <param name="input">device to copy</param>
        protected Device(byte id, string name, Device input)
        {
            // ID and Name come from the new model. Only address, port and login are taken from
            // input, which must not be null.
            this.ID = id;
            this.Name = name;
            this.IP = input.IP;
            this.Port = input.Port;
            this.UserName = input.UserName;
            this.Password = input.Password;
        }

        /// <summary>
        /// Unit type ID (ModelDevice)
        /// </summary>
        public byte ID { get; private set; }

        /// <summary>
        /// Model name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// IP address of the unit
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// TCP port of the unit
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Login user name
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Login password
        /// </summary>
        public string Password { get; set; }
    }
}
