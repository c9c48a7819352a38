/*
 * Wraps an ADAL AuthenticationContext and a client credential so callers can request an access
 * token for a resource through the client-credentials flow and get back only the token string.
 */
using System;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace Valvilio.BaseApiClient.Authentication.Azure
{
    internal sealed class AzureAuthenticationContextProxy : IAuthenticationContextProxy
    {
        private readonly AuthenticationContext m_AuthContext;
        private readonly ClientCredential m_ClientCredentials;

        public AzureAuthenticationContextProxy(AuthenticationContext authContext, ClientCredential clientCredentials)
        {
            m_AuthContext = authContext ?? throw new ArgumentNullException(nameof(authContext));
            m_ClientCredentials = clientCredentials ?? throw new ArgumentNullException(nameof(clientCredentials));
        }

        public async Task<string> AcquireTokenAsync(string resource)
        {
            // The rest of the authentication result, such as its expiry, is dropped;
            // ConfigureAwait(false) avoids resuming on the caller's synchronization context.
            var result = await m_AuthContext.AcquireTokenAsync(resource, m_ClientCredentials).ConfigureAwait(false);
            return result.AccessToken;
        }
    }
}
