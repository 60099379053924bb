namespace WELVINIA.Infrastructure
{
    /// <summary>
    /// Handles a mouse event that ends outside the row it started in; time is the mouse parameter of the row
    /// (a list of the point and the hour) or null.
    /// </summary>
    public delegate void MouseUpEventHandler(object time);
}
