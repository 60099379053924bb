namespace WELVINIA.Infrastructure
{
    /// <summary>
    /// State shared by the timeline rows and their blocks while the mouse draws a block.
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// True while the left mouse button is down on a timeline row.
        /// </summary>
        public static bool IsMouseLeftDown { get; set; }

        /// <summary>
        /// The ID of the row the mouse went down in.
        /// </summary>
        public static string CurrentRowActive { get; set; }
    }
}
