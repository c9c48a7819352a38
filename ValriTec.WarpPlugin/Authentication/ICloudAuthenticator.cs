/*
 * Cloud login contract: initialize, check IsAuthenticated, fetch an access token paired with an
 * error message, then log out.
 */
namespace TelriRa.ValriTec.WarpPlugin.Authentication
{
    internal interface ICloudAuthenticator
    {
        System.Threading.Tasks.Task InitializeAsync();

        bool IsAuthenticated { get; }

        System.Threading.Tasks.Task<(string accessToken, string errorMessage)> RetrieveAccessTokenAsync();

        System.Threading.Tasks.Task LogoutAsync();
    }
}
