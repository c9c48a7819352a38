/*
 * Provider that supplies no credentials. Both methods complete synchronously with null, so a
 * caller must cope with both a null token and a null header.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Valvilio.BaseApiClient.Authentication
{
    internal sealed class NullTokenProvider : ITokenProvider
    {
        public Task<string> GetTokenAsync()
        {
            return Task.FromResult((string)null);
        }

        public Task<AuthenticationHeaderValue> GetAuthenticationHeaderAsync()
        {
            return Task.FromResult((AuthenticationHeaderValue)null);
        }
    }
}
