namespace Valvilio.BaseApiClient.Abstractions
{
    /// <summary>
    /// A factory class that can create instances of <see cref="IWebSocketClient"/>.
    /// </summary>
    /// <typeparam name="TClientInterface">The type of <see cref="IWebSocketClient"/> to create.</typeparam>
    public interface IWebSocketClientFactory<TClientInterface>
        where TClientInterface : IWebSocketClient
    {
        /// <summary>
        /// Returns an anonymously authenticated <see cref="IWebSocketClient"/> that may be used to interact with the respective WebSocket.
        /// </summary>
        /// <returns>A configured instance of type <see cref="IWebSocketClient"/>.</returns>
        TClientInterface CreateWithAnonymousAuthentication();

        /// <summary>
        /// Returns an <see cref="IWebSocketClient"/> that's been authenticated with the provided JWT Bearer token.
        /// </summary>
        /// <param name="originalJwtToken">A JWT issued by the resolved SSO server.</param>
        /// <returns>A configured instance of type <see cref="IWebSocketClient"/>.</returns>
        TClientInterface CreateWithExistingAuthentication(
            string originalJwtToken);

        /// <summary>
        /// Returns an <see cref="IWebSocketClient"/> that's been authenticated using the Client Credentials Flow.
        /// </summary>
        /// <returns>A configured instance of type <see cref="IWebSocketClient"/>.</returns>
        TClientInterface CreateWithAuthenticationAsApplication();
    }
}
