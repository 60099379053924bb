namespace WELVINIA.Infrastructure
{
    /// <summary>
    /// The screen resolution in dots per inch along X and Y.
    /// </summary>
    public struct DpiStruct
    {
        public double DpiX;

        public double DpiY;
    }
}
