namespace Valvilio.BaseApiClient.Abstractions
{
    using System;
    using Valvilio.BaseApiClient.Abstractions.Config;

    /// <summary>
    /// A container for parameters used for constructing an API Client
    /// that can access an API hosted somewhere on a network.
    /// </summary>
    public interface IApiClient
    {
        /// <summary>
        /// Gets or sets a URI that defines the network address of the API.
        /// </summary>
        Uri BaseUri { get; set; }

        /// <summary>
        /// Configure the <see cref="IApiClient"/> with the given instance of an <see cref="IApiClientInitializer{TCredentials}"/>;
        /// The given instance of the <see cref="IApiClientInitializer{TCredentials}"/> is expected to provide
        /// an instance of a <typeparamref name="TCredentials"/>, and the <see cref="IApiClient"/> is expected to use the
        /// instance of the <typeparamref name="TCredentials"/> according to its own needs.
        /// </summary>
        /// <param name="initializer">An instance of <see cref="IApiClientInitializer{TCredentials}"/>.</param>
        void Initialize<TCredentials>(IApiClientInitializer<TCredentials> initializer);
    }
}
