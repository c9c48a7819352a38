/*
 * Supplies bearer tokens for an application identity. The constructor validates the SSO
 * configuration and asks the factory for an authentication proxy bound to the client id, secret
 * and tenant. Each token request then passes the stored resource to that proxy.
 * GetAuthenticationHeaderAsync builds on GetTokenAsync, so both go through the same proxy call.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Valvilio.BaseApiClient.Abstractions.Config;

namespace Valvilio.BaseApiClient.Authentication
{
    internal sealed class ApplicationTokenProvider : ITokenProvider
    {
        private const string TokenScheme = "Bearer";

        private string m_Resource;
        private IAuthenticationContextProxy m_AuthenticationContextProxy;

        public ApplicationTokenProvider(IAuthenticationContextProxyFactory proxyFactory, ApplicationSsoConfig configuration)
        {
            // This check comes first because the configuration's properties are read before
            // Initialize runs; the factory is checked inside Initialize.
            if (configuration == null)
                throw new ArgumentNullException(nameof(configuration));

            Initialize(proxyFactory, configuration.Resource, configuration.ClientId, configuration.ClientSecret,
                configuration.Tenant);
        }

        private void Initialize(IAuthenticationContextProxyFactory proxyFactory,
            string resource, string clientId, string clientSecret, string tenant)
        {
            if (proxyFactory == null)
                throw new ArgumentNullException(nameof(proxyFactory));
            // Whitespace-only values are rejected just like null ones, so a clientId of "  "
            // throws ArgumentNullException.
            if (string.IsNullOrWhiteSpace(clientId))
                throw new ArgumentNullException(nameof(clientId));
            if (string.IsNullOrWhiteSpace(clientSecret))
                throw new ArgumentNullException(nameof(clientSecret));
            if (string.IsNullOrWhiteSpace(tenant))
                throw new ArgumentNullException(nameof(tenant));
            if (string.IsNullOrWhiteSpace(resource))
                throw new ArgumentNullException(nameof(resource));

            // Both fields are assigned only here, so once the constructor returns they stay set
            // for the object's lifetime.
            m_Resource = resource;

            m_AuthenticationContextProxy = proxyFactory.CreateProxy(clientId, clientSecret, tenant);
        }

        public Task<string> GetTokenAsync()
        {
            // This class caches nothing, so every call is forwarded to the proxy.
            return m_AuthenticationContextProxy.AcquireTokenAsync(m_Resource);
        }

        public async Task<AuthenticationHeaderValue> GetAuthenticationHeaderAsync()
        {
            string token = await GetTokenAsync().ConfigureAwait(false);
            return new AuthenticationHeaderValue(TokenScheme, token);
        }
    }
}
