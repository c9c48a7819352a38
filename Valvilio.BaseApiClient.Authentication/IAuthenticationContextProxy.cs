/*
 * Abstracts token acquisition for a resource, so token providers need not depend on ADAL directly.
 */
using System.Threading.Tasks;

namespace Valvilio.BaseApiClient.Authentication
{
    internal interface IAuthenticationContextProxy
    {
        Task<string> AcquireTokenAsync(string resource);
    }
}
