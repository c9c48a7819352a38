namespace Valvilio.BaseApiClient.Abstractions
{
    using System.Net.Http;

    /// <summary>
    /// A container for a obscuring implementation details when initializing an <see cref="IApiClient"/>.
    /// </summary>
    public interface IApiClientInitializer<TCredentials>
    {
        /// <summary>
        /// Returns a configured instance of an <see cref="HttpClient"/>, which is expected to be used internally
        /// by the <see cref="IApiClient"/> that accepts this <see cref="IApiClientInitializer{TCredentials}"/>.
        /// </summary>
        HttpClient HttpClient { get; }

        /// <summary>
        /// Returns a boolean that indicates whether the <see cref="HttpClient"/> was configured
        /// with a retry policy.
        /// </summary>
        bool EnableRetryPolicy { get; }

        /// <summary>
        /// Returns an instance of a <typeparamref name="TCredentials"/>.
        /// </summary>
        TCredentials Credentials { get; }
    }
}
