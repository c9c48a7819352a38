/*
 * Wraps a core authenticator for one cloud portal object, caching the last authentication
 * information and copying its user display name onto that object. InitializeAsync tries a silent
 * login and logs any failure at debug level. RetrieveAccessTokenAsync reuses the cached token
 * while it is unexpired and otherwise runs an interactive login. Login and logout failures are
 * posted to the message service instead of being thrown. The cached information is the only
 * mutable state and is shared by all members.
 */
using System;
using System.Threading.Tasks;
using System.Globalization;
using TelriRa.ValriTec.WarpPlugin.Texts;
using TelriRa.ValriTec.WarpPlugin.Workspace;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.Common.Messages;


namespace TelriRa.ValriTec.WarpPlugin.Authentication.AssociatedObjects
{
    using Core = TelriRa.ValriTec.WarpPlugin.Core.Api.Authentication;

    internal sealed class AssociatedCloudPortalObjectAuthenticator : ICloudAuthenticator
    {
        private readonly ICloudPortalObject _cloudPortalObject;
        private readonly Core.IAuthenticator _authenticator;
        private readonly IMessageService _messageService;
        private readonly ILoggerFacade _logger;
        /// <summary>
        /// Null until a login returns information and again after logout; IsAuthenticated and the
        /// display name are both derived from it.
        /// </summary>
        private Core.AuthenticationInformation _authenticationInformation;

        bool ICloudAuthenticator.IsAuthenticated
        {
            get
            {
                var accessToken = _authenticationInformation?.AccessToken;
                if (string.IsNullOrEmpty(accessToken))
                {
                    return false;
                }

                // A token counts only while its expiry lies strictly in the future in UTC, so a
                // token expiring exactly now reads as unauthenticated.
                return _authenticationInformation.ExpiresOn > DateTimeOffset.UtcNow;
            }
        }

        public AssociatedCloudPortalObjectAuthenticator(ICloudPortalObject cloudPortalObject, Core.IAuthenticator authenticator, IMessageService messageService, ILoggerFacade logger)
        {
            _cloudPortalObject = cloudPortalObject;
            _authenticator = authenticator;
            _messageService = messageService;
            _logger = logger;
        }

        async Task ICloudAuthenticator.InitializeAsync()
        {
            try
            {
                try
                {
                    // If silent login throws, the previously cached information stays in place.
                    _authenticationInformation = await _authenticator.LoginSilentAsync();
                }
                catch (Exception e)
                {
                    _logger.Debug($"Could not do login silent. Got exception from Adal. Exception message: {e.Message}");
                }
            }
            finally
            {
                // Runs in finally so the display name is refreshed whether or not silent login
                // succeeded; after a failure it shows the earlier cached name, or empty if none.
                UpdateUserLoginDisplayNameOnCloudObject();
            }
        }

        async Task<(string accessToken, string errorMessage)> ICloudAuthenticator.RetrieveAccessTokenAsync()
        {
            try
            {
                if (!((ICloudAuthenticator)this).IsAuthenticated)
                {
                    _authenticationInformation = await _authenticator.LoginAsync();
                    UpdateUserLoginDisplayNameOnCloudObject();
                    // LoginAsync may yield null, in which case the tuple carries a null token with
                    // an empty error message.
                    var accessToken = _authenticationInformation?.AccessToken;
                    return (accessToken, string.Empty);
                }

                return (_authenticationInformation.AccessToken, string.Empty);
            }
            catch (Exception e)
            {
                // The caller gets an empty token plus this culture-formatted text, which is also
                // posted to the message service as an error.
                var exceptionMessageToReturn = string.Format(CultureInfo.CurrentCulture, PluginTexts.LoginException, e.Message);
                _messageService.AddMessage(exceptionMessageToReturn, LogLevel.Error);
                return (string.Empty, exceptionMessageToReturn);
            }
        }

        async Task ICloudAuthenticator.LogoutAsync()
        {
            // Local state is cleared before the remote logout, so even if LogoutAsync throws,
            // IsAuthenticated returns false and the display name is empty.
            _authenticationInformation = null;
            _cloudPortalObject.UserLoginDisplayName = string.Empty;
            try
            {
                await _authenticator.LogoutAsync();
            }
            catch (Exception e)
            {
                var exceptionMessageToReturn = string.Format(CultureInfo.CurrentCulture, PluginTexts.LogoutException, e.Message);
                _messageService.AddMessage(exceptionMessageToReturn, LogLevel.Error);
            }
        }

        private void UpdateUserLoginDisplayNameOnCloudObject()
        {
            // Falls back to an empty string, never null, when nothing is cached or the cached info
            // has no display name.
            _cloudPortalObject.UserLoginDisplayName = _authenticationInformation?.UserLoginDisplayName ?? string.Empty;
        }
    }
}
