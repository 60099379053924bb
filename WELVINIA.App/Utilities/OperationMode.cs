namespace WELVINIA.App.Utilities
{
    /// <summary>
    /// What a load or save dialog is opened for.
    /// </summary>
    public enum OperationMode
    {
        /// <summary>
        /// Numbering starts at zero. FactoryExtension maps each mode to a file extension.
        /// </summary>
        SystemSetting = 0,
        Programs,
        AudioSetting,
        SaveFileCSV,
        ProgramsNetwork,
        SystemSettingNetwork
    }
}
