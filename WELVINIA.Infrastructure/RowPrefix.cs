namespace WELVINIA.Infrastructure
{
    /// <summary>
    /// Prefixes of the row headers of the program timeline grids (the row number follows).
    /// </summary>
    public static class RowPrefix
    {
        public const string AudioSource = "Audio source";
        public const string ControlExternalOutput = "External output";
        public const string VolumeControl = "Volume";
        public const string ControlOtherWELVINIA = "Other unit";
    }
}
