namespace WELVINIA.App.ViewModel.ProgramSetting.Schedule
{
    /// <summary>
    /// Days a holiday rule applies to
    /// </summary>
    public enum TypeOfDay
    {
        /// <summary>
        /// The values are set explicitly so that rules stored or compared as plain numbers keep
        /// their meaning if members are reordered.
        /// </summary>
        All = 0,
        Weekday = 1,
        Holiday = 2
    }

    /// <summary>
    /// Kind of a holiday: the unit is open or closed
    /// </summary>
    public enum HolidayScheduleType
    {
        Open = 0,
        Closed = 1
    }

    /// <summary>
    /// Years a holiday rule applies to: 0 one year (単年), 1 every year (毎年)
    /// </summary>
    public enum HolidayEffectingYear
    {
        Effecting = 0,
        NotEffecting = 1
    }

    /// <summary>
    /// Shows or hides the child form of the schedule screen
    /// </summary>
    public delegate void ShowChildFormHandler(bool show);
}
