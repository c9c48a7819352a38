/*
 * Reads the list of organizations from the Admin Center API with an existing access token. It
 * returns a pair of organization DTOs and error messages. API-reported errors and thrown
 * exceptions both give an empty organization list plus messages; success gives the mapped
 * organizations and no messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.ValriTec.WarpPlugin.Dtos;
using TelriRa.ValriTec.WarpPlugin.Extensions;
using Valvilio.AdminCenter.Client;
using Valvilio.AdminCenter.Client.Models;
using OrganizationDto = TelriRa.ValriTec.WarpPlugin.Dtos.OrganizationDto;
using Valvilio.BaseApiClient.Abstractions.Config;
using Valvilio.BaseApiClient.Autorest;

namespace TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient
{
    internal class AdminCenterClientOrganizationsWrapper : IAdminCenterClientOrganizationsWrapper
    {
        private readonly ApiClientConfig _config;

        /// <summary>
        /// The config is kept per wrapper, with the given base URI and correlation logging turned
        /// on, and is reused on every call.
        /// </summary>
        public AdminCenterClientOrganizationsWrapper(Uri apiUri)
        {
            _config = new ApiClientConfig
            {
                BaseUri = apiUri,
                EnableCorrelationLogging = true
            };
        }

        public async Task<(IEnumerable<OrganizationDto>, IEnumerable<string>)> GetAsync(string accessToken)
        {
            // A fresh factory and client are created for each call and disposed when the call
            // ends.
            using (var factory = new TransientApiClientFactory<IAdminCenterClient, global::Valvilio.AdminCenter.Client.AdminCenterClient>(_config))
            using (var apiClient = factory.CreateWithExistingAuthentication(accessToken))
            {
                try
                {
                    var response = await apiClient.Organizations.GetWithHttpMessagesAsync().ConfigureAwait(false);
                    // Errors are checked before Success is read, so a response that reports errors
                    // never has its organizations mapped.
                    if (response.Body.Errors != null && response.Body.Errors.Count > 0)
                    {
                        return (Enumerable.Empty<OrganizationDto>(), AdminCenterClientHelper.ToErrorEnumerable(response.Body.Errors));
                    }
                    return (response.Body.Success.Organizations.ToOrganizationDtos(), Enumerable.Empty<string>());
                }
                catch (Exception e)
                {
                    // Any exception, including one raised while mapping, becomes a single message
                    // in the error list instead of propagating.
                    return (Enumerable.Empty<OrganizationDto>(), AdminCenterClientHelper.ToMessageEnumerable(e.Message));
                }
            }
        }
    }
}
