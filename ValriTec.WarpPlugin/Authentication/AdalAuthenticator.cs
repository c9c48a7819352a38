/*
 * Signs a user in against a tenant through ADAL and turns the result into an
 * AuthenticationInformation holding the token, its expiry and a display name. Each of the three
 * login paths (interactive prompt, user name and password, and silent from the token cache)
 * decrypts the configured client id before every call. All of them share one
 * AuthenticationContext, so a token won by one path is there for a later silent login. Logout
 * clears that context's cache and then ends the browser session.
 */
using System;
using System.Threading.Tasks;
using TelriRa.ValriTec.WarpPlugin.Core.Api.Authentication;
using TelriRa.CommonSystemServices.Security;
using Microsoft.IdentityModel.Clients.ActiveDirectory;

namespace TelriRa.ValriTec.WarpPlugin.Authentication
{
    internal sealed class AdalAuthenticator : IAuthenticator
    {
        private const int InternetOptionEndBrowserSession = 42;

        /// <summary>The redirect address of a native client: the sign-in service's own prompt returns there.</summary>
        private static readonly Uri NativeClientRedirectUri = new Uri("urn:ietf:wg:oauth:2.0:oob");

        private readonly SsoConfig _ssoConfig;
        private readonly Lazy<IEncryptionService> _encryptionService;
        private readonly AuthenticationContext _authContext;

        public AdalAuthenticator(SsoConfig ssoConfig, Lazy<IEncryptionService> encryptionService)
        {
            _ssoConfig = ssoConfig;
            _encryptionService = encryptionService;
            // The second argument turns on authority validation, and the context's token cache is
            // what the silent login and the logout both use.
            _authContext = new AuthenticationContext(_ssoConfig.Tenant, true);
        }

        private static void EndBrowserSession()
        {
            // Only the option number is passed; there is no handle and no buffer, so the length is
            // zero.
            NativeMethods.InternetSetOption(IntPtr.Zero, InternetOptionEndBrowserSession, IntPtr.Zero, 0);
        }

        private static string FormatAuthenticatedUserActualName(AuthenticationResult authenticationResult)
        {
            var firstName = authenticationResult.UserInfo.GivenName ?? string.Empty;
            var lastName = (authenticationResult.UserInfo.FamilyName ?? string.Empty);
            // Trim removes the joining space when a part is missing: "Ann" with no family name
            // gives "Ann", which shows as "Ann (id)". With both names missing the result is empty,
            // and only the DisplayableId is returned.
            var fullName = (firstName + @" " + lastName).Trim();
            return string.IsNullOrEmpty(fullName)
                ? authenticationResult.UserInfo.DisplayableId
                : $"{fullName} ({authenticationResult.UserInfo.DisplayableId})";
        }

        private static AuthenticationInformation FormatAuthenticationResult(AuthenticationResult a)
        {
            return new AuthenticationInformation
            {
                AccessToken = a.AccessToken,
                ExpiresOn = a.ExpiresOn,
                UserLoginDisplayName = FormatAuthenticatedUserActualName(a)
            };
        }

        private string Decrypt(string encryptedString)
        {
            // The encryption service is created on first use and decrypts with a fixed salt and
            // password.
            var output = _encryptionService.Value.Decrypt(
                encryptedString,
                "<authentication-salt>",
                "<authentication-password>");
            return output;
        }

        async Task<AuthenticationInformation> IAuthenticator.LoginAsync()
        {
            // With PromptBehavior.Auto, ADAL shows its sign-in prompt only when no usable cached
            // token exists.
            var authenticationResult = await _authContext.AcquireTokenAsync(
                    _ssoConfig.Resource,
                    Decrypt(_ssoConfig.ClientId),
                    NativeClientRedirectUri,
                    new PlatformParameters(PromptBehavior.Auto))
                .ConfigureAwait(false);

            return FormatAuthenticationResult(authenticationResult);
        }

        async Task<AuthenticationInformation> IAuthenticator.LoginAsync(string userName, string password)
        {
            // This path uses the given name and password directly and shows no interactive prompt.
            UserCredential credential = new UserPasswordCredential(userName, password);

            var authenticationResult = await _authContext.AcquireTokenAsync(
                    _ssoConfig.Resource,
                    Decrypt(_ssoConfig.ClientId),
                    credential)
                .ConfigureAwait(false);

            return FormatAuthenticationResult(authenticationResult);
        }

        async Task<AuthenticationInformation> IAuthenticator.LoginSilentAsync()
        {
            // When the cache cannot supply a token, ADAL fails with an exception instead of
            // prompting.
            var authenticationResult = await _authContext.AcquireTokenSilentAsync(
                    _ssoConfig.Resource,
                    Decrypt(_ssoConfig.ClientId))
                .ConfigureAwait(false);

            return FormatAuthenticationResult(authenticationResult);
        }

        async Task IAuthenticator.LogoutAsync()
        {
            // Clearing the cache and ending the browser session run on a worker thread, not on the
            // caller's thread.
            await Task.Run(ClearCache);
        }

        private void ClearCache()
        {
            var cache = _authContext.TokenCache;
            if (cache != null)
            {
                cache.Clear();
            }

            // This runs even when there is no cache to clear.
            EndBrowserSession();
        }
    }
}
