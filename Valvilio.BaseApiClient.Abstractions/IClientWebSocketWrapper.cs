namespace Valvilio.BaseApiClient.Abstractions
{
    /// <summary>
    /// The WebSocket connection an <see cref="IWebSocketClient"/> is initialized with.
    /// </summary>
    public interface IClientWebSocketWrapper
    {
    }
}
