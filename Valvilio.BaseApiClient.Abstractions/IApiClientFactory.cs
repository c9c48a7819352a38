namespace Valvilio.BaseApiClient.Abstractions
{
    /// <summary>
    /// A factory class that can create instances of <see cref="IApiClient"/>.
    /// </summary>
    /// <typeparam name="TClientInterface">The type of <see cref="IApiClient"/> to create.</typeparam>
    public interface IApiClientFactory<TClientInterface>
        where TClientInterface : IApiClient
    {
        /// <summary>
        /// Returns an anonymously authenticated <see cref="IApiClient"/> that may be used to interact with the respective API.
        /// </summary>
        /// <returns>A configured instance of type <see cref="IApiClient"/>.</returns>
        TClientInterface CreateWithAnonymousAuthentication();

        /// <summary>
        /// Returns an <see cref="IApiClient"/> that's been authenticated with the provided JWT Bearer token.
        /// </summary>
        /// <param name="originalJwtToken">A JWT issued by the resolved SSO server.</param>
        /// <returns>A configured instance of type <see cref="IApiClient"/>.</returns>
        TClientInterface CreateWithExistingAuthentication(
            string originalJwtToken);

        /// <summary>
        /// Returns an <see cref="IApiClient"/> that's been authenticated using the Client Credentials Flow.
        /// </summary>
        /// <returns>A configured instance of type <see cref="IApiClient"/>.</returns>
        TClientInterface CreateWithAuthenticationAsApplication();
    }
}
