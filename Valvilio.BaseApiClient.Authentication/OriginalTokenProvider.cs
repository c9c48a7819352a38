/*
 * Hands out a token fixed at construction instead of acquiring one, and wraps it as a Bearer
 * header on request. Nothing is refreshed, so the same value is returned for the object's whole
 * lifetime.
 */
using System;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Valvilio.BaseApiClient.Authentication
{
    internal sealed class OriginalTokenProvider : ITokenProvider
    {
        private const string TokenScheme = "Bearer";

        private readonly string m_OriginalToken;

        public OriginalTokenProvider(string originalToken)
        {
            // Unlike ApplicationTokenProvider, null, empty or whitespace input throws
            // ArgumentException rather than ArgumentNullException.
            if (string.IsNullOrWhiteSpace(originalToken))
                throw new ArgumentException("Value cannot be empty", nameof(originalToken));

            m_OriginalToken = originalToken;
        }

        public Task<string> GetTokenAsync()
        {
            return Task.FromResult(m_OriginalToken);
        }

        public Task<AuthenticationHeaderValue> GetAuthenticationHeaderAsync()
        {
            return Task.FromResult(new AuthenticationHeaderValue(TokenScheme, m_OriginalToken));
        }
    }
}
