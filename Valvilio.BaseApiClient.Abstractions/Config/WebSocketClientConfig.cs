namespace Valvilio.BaseApiClient.Abstractions.Config
{
    using System;

    /// <summary>
    /// Defines settings that apply to each instance of the WebSocket client.
    /// </summary>
    public sealed class WebSocketClientConfig
    {
        /// <summary>
        /// Gets or sets the base URI of the API to refer all requests to.
        /// </summary>
        public Uri BaseUri { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the client should apply middleware to log all activity.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if the client should log requests and responses; otherwise, <see langword="false"/>.
        /// </value>
        public bool EnableCorrelationLogging { get; set; }

        /// <summary>
        /// Gets or sets the configuration used to authenticate an application with SSO services.
        /// </summary>
        public ApplicationSsoConfig SsoConfig { get; set; }
    }
}
