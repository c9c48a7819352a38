namespace Valvilio.BaseApiClient.Abstractions.Config
{
    /// <summary>
    /// Defines how an application authenticates itself with SSO services (client credentials flow).
    /// </summary>
    public sealed class ApplicationSsoConfig
    {
        /// <summary>
        /// Gets or sets the resource (API) the token is requested for.
        /// </summary>
        public string Resource { get; set; }

        /// <summary>
        /// This identifies the application when a token is requested.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// This is the secret paired with ClientId in the client credentials request.
        /// </summary>
        public string ClientSecret { get; set; }

        /// <summary>
        /// Gets or sets the authority URL of the SSO tenant.
        /// </summary>
        public string Tenant { get; set; }
    }
}
