namespace WELVINIA.Infrastructure
{
    /// <summary>
    /// The last position of the program setting window, used to place its popups.
    /// </summary>
    public static class Position
    {
        public static int Left { get; set; }

        public static int Top { get; set; }
    }
}
