using System;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Core.Api.Authentication
{
    /// <summary>
    /// Signs in to the sign-in service named by <see cref="SsoConfig"/>.
    /// </summary>
    public interface IAuthenticator
    {
        /// <summary>Signs in through the sign-in service's own prompt.</summary>
        Task<AuthenticationInformation> LoginAsync();

        /// <summary>
        /// Signs in with the given credentials instead of showing the service's prompt.
        /// </summary>
        Task<AuthenticationInformation> LoginAsync(string userName, string password);

        /// <summary>Signs in again from the token cache, without a prompt.</summary>
        Task<AuthenticationInformation> LoginSilentAsync();

        Task LogoutAsync();
    }

    public interface IAuthenticatorProvider
    {
        /// <summary>The authenticator for the parameters set of the given type, or null when the set has no sign-in.</summary>
        IAuthenticator Provide(string valriTecParametersType);
    }

    /// <summary>
    /// The sign-in part of the cloud parameters: the authority (Tenant), the API resource and the encrypted client id.
    /// </summary>
    public sealed class SsoConfig
    {
        public string Tenant { get; set; }

        public string Resource { get; set; }

        public string ClientId { get; set; }
    }

    /// <summary>
    /// The result of a sign-in: the token to send, when it stops being valid, and the name to show
    /// for the signed-in user.
    /// </summary>
    public sealed class AuthenticationInformation
    {
        public string AccessToken { get; set; }

        /// <summary>
        /// An offset time, so comparing it with the current time doesn't depend on the local time
        /// zone.
        /// </summary>
        public DateTimeOffset ExpiresOn { get; set; }

        public string UserLoginDisplayName { get; set; }
    }
}
