/*
 * Common contract for getting either a raw token or a ready-made authentication header; the
 * application, fixed-value and null providers all implement it.
 */
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Valvilio.BaseApiClient.Authentication
{
    internal interface ITokenProvider
    {
        Task<string> GetTokenAsync();
        Task<AuthenticationHeaderValue> GetAuthenticationHeaderAsync();
    }
}
