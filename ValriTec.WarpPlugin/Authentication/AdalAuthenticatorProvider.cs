/*
 * Exported through MEF as an IAuthenticatorProvider, it looks up Azure parameters by type name and
 * builds an AdalAuthenticator from their SSO configuration. Both services are injected lazily; the
 * parameters service is resolved on the first Provide call, while the encryption service is handed
 * on still wrapped in its Lazy.
 */
using System;
using System.ComponentModel.Composition;
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters;
using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services;
using TelriRa.ValriTec.WarpPlugin.Authentication.AssociatedObjects;
using TelriRa.ValriTec.WarpPlugin.Core.Api.Authentication;
using TelriRa.ValriTec.WarpPlugin.Workspace;
using TelriRa.AutomationPortal.Api.Logging;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.Security;

namespace TelriRa.ValriTec.WarpPlugin.Authentication
{
    [Export(typeof(IAuthenticatorProvider))]
    public class AdalAuthenticatorProvider : IAuthenticatorProvider
    {
        private readonly Lazy<IValriTecParametersService> _valriTecParametersService;
        private readonly Lazy<IEncryptionService> _encryptionService;

        [ImportingConstructor]
        public AdalAuthenticatorProvider(Lazy<IValriTecParametersService> valriTecParametersService, Lazy<IEncryptionService> encryptionService)
        {
            _valriTecParametersService = valriTecParametersService;
            _encryptionService = encryptionService;
        }

        public IAuthenticator Provide(string valriTecParametersType)
        {
            var valriTecParameters = _valriTecParametersService.Value.GetParameters<AzureParameters>(valriTecParametersType);
            // Returns null both when no parameters come back for the type and when they carry no
            // SSO config, so callers must treat null as no authenticator for that type.
            if (valriTecParameters?.SsoConfig == null)
            {
                return null;
            }

            return new AdalAuthenticator(valriTecParameters.SsoConfig, _encryptionService);
        }
    }
}
