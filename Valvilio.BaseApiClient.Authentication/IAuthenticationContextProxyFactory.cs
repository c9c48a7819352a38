/*
 * Creates an authentication proxy from a client id, secret and tenant; ApplicationTokenProvider
 * calls it once during construction.
 */
namespace Valvilio.BaseApiClient.Authentication
{
    internal interface IAuthenticationContextProxyFactory
    {
        IAuthenticationContextProxy CreateProxy(string clientId, string clientSecret, string tenant);
    }
}
