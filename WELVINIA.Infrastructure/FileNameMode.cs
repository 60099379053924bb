namespace WELVINIA.Infrastructure
{
    /// <summary>
    /// Kind of setting file the save dialog names.
    /// </summary>
    public enum FileNameMode
    {
        AudioSetting,
        ProgramsSetting,
        SystemSetting
    }
}
