/*
 * Builds the ADAL-backed proxy from raw credentials by pairing an authentication context with a
 * client credential.
 */
using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace Valvilio.BaseApiClient.Authentication.Azure
{
    internal sealed class AzureAuthenticationContextProxyFactory : IAuthenticationContextProxyFactory
    {
        public IAuthenticationContextProxy CreateProxy(string clientId, string clientSecret, string tenant)
        {
            // The tenant string is passed as the authority, and the true argument turns on
            // authority validation.
            var authContext = new AuthenticationContext(tenant, true);
            var clientCredentials = new ClientCredential(clientId, clientSecret);

            return new AzureAuthenticationContextProxy(authContext, clientCredentials);
        }
    }
}
