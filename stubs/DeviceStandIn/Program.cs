// STAND-IN for the DMR unit (PT340 / PT330 / DP320): the device cannot be had here.
using System;
using System.Threading;
using WELVINIA.Framework.Domain;

namespace DeviceStandIn
{
    /// <summary>
    /// Console start of the unit's stand-in: DeviceStandIn.exe [port] [model] [user] [password]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : DMRUnitStandIn.DefaultPort;
            byte model = args.Length > 1 ? (byte)(ModelDevice)Enum.Parse(typeof(ModelDevice), args[1], true) : (byte)ModelDevice.PT340;
            string userName = args.Length > 2 ? args[2] : "admin";
            string password = args.Length > 3 ? args[3] : "admin";

            using (DMRUnitStandIn standIn = new DMRUnitStandIn(port, model, userName, password))
            {
                Console.WriteLine("DMR unit stand-in: {0} on 127.0.0.1:{1}, user \"{2}\", SD card {3}",
                    (ModelDevice)model, standIn.Port, userName, standIn.Unit.SDCardFolder);
                Console.WriteLine("Press Enter to stop.");
                if (Console.ReadLine() == null)
                {
                    // no console input: run until killed
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
