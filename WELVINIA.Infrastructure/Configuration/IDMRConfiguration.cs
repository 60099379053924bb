namespace WELVINIA.Infrastructure.Configuration
{
    /// <summary>
    /// The program's settings: the unit, its address and the folders.
    /// </summary>
    public interface IDMRConfiguration
    {
        /// <summary>
        /// Unit model: "0" PT340, "1" PT330, "2" DP320.
        /// </summary>
        string UnitModelID { get; set; }

        string DMRIPAddr { get; set; }

        string DMRTCPPort { get; set; }

        /// <summary>
        /// "1" shows the Logs button.
        /// </summary>
        string OperationMode { get; set; }

        /// <summary>
        /// Root of the SD card drive, e.g. "E:\".
        /// </summary>
        string SDDriver { get; set; }

        string SDDriverPath { get; set; }

        string SDDriverAudioPath { get; set; }

        string RootDataFolder { get; set; }

        string AudioFolder { get; set; }

        string ProgramFolder { get; set; }

        string SystemFolder { get; set; }
    }
}
