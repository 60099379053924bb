namespace WELVINIA.Framework.Network.Client
{
    /// <summary>
    /// Callback method when get response.
    /// </summary>
    /// <param name="stream">Stream that received from Device.</param>
    /// <remarks>Exceptions will be thrown in the deriving classes if getting response from the device is timed out.</remarks>
    public delegate void ResponseHandler(byte[] stream);
}
