namespace WELVINIA.App.Utilities
{
    /// <summary>
    /// Icon of the application windows.
    /// </summary>
    public static class ApplicationIcon
    {
        public static string GetApplicationIcon()
        {
            // Pack URI of the image resource built into the WELVINIA.App assembly.
            return "/WELVINIA.App;component/Images/WELVINIA.png";
        }
    }
}
