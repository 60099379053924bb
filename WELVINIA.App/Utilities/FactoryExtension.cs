/*
 * Maps what a load or save dialog is opened for to the file extension of its setting file.
 */
using WELVINIA.Framework.Domain;

namespace WELVINIA.App.Utilities
{
    /// <summary>
    /// File extension of the setting files.
    /// </summary>
    public static class FactoryExtension
    {
        public static string GetExtension(Device device, OperationMode mode)
        {
            switch (mode)
            {
                case OperationMode.AudioSetting:
                    return ".mrd";
                case OperationMode.Programs:
                case OperationMode.ProgramsNetwork:
                    return ".mrp";
                case OperationMode.SaveFileCSV:
                    return ".csv";
                // SystemSetting, SystemSettingNetwork and any mode not listed above all get
                // ".mrs".
                default:
                    return ".mrs";
            }
        }
    }
}
