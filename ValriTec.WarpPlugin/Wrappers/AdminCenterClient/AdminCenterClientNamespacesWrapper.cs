/*
 * Wraps the admin center's namespace lookup and create calls so that callers get a result paired
 * with error strings. Each call builds its own client factory and client from the shared config,
 * authenticates them with the caller's access token, and disposes them when the method returns.
 * Errors in the response body and caught exceptions both go into the error list, beside an empty
 * result or Guid.Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.ValriTec.WarpPlugin.Dtos;
using Valvilio.AdminCenter.Client;
using Valvilio.AdminCenter.Client.Models;
using Valvilio.BaseApiClient.Abstractions.Config;
using Valvilio.BaseApiClient.Autorest;
using static TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient.AdminCenterClientHelper;

namespace TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient
{
    /// <remarks>
    /// This class is a wrapper for the AdminCenter client, and should never thrown an exception, but return it with the result.
    /// </remarks>
    internal class AdminCenterClientNamespacesWrapper : IAdminCenterClientNamespacesWrapper
    {
        /// <summary>
        /// Built once in the constructor and shared by every call, which only reads it.
        /// </summary>
        private readonly ApiClientConfig _config;

        public AdminCenterClientNamespacesWrapper(Uri baseUri)
        {
            _config = new ApiClientConfig
            {
                BaseUri = baseUri,
                // Acrio+ don't call the api frequently.
                EnableCorrelationLogging = false
            };
        }

        async Task<(IEnumerable<CloudNamespaceDto> Namespaces, IEnumerable<string> Errors)> IAdminCenterClientNamespacesWrapper.GetAsync(Guid organizationId, string namespaceName, string accessToken)
        {
            List<string> names = null;
            // A null name leaves the list null, rather than sending a list that holds a null
            // entry.
            if (namespaceName != null)
            {
                names = new List<string> {namespaceName};
            }

            using var factory = new TransientApiClientFactory<IAdminCenterClient, Valvilio.AdminCenter.Client.AdminCenterClient>(_config);

            using var client = factory.CreateWithExistingAuthentication(accessToken);

            try
            {
                var response = await client.Namespaces.Get1WithHttpMessagesAsync(organizationId, names).ConfigureAwait(false);

                // The null-conditional check treats a missing error collection the same as an
                // empty one, so only a non-empty collection counts as failure.
                if (response.Body.Errors?.Count > 0)
                {
                    return (Enumerable.Empty<CloudNamespaceDto>(), ToErrorEnumerable(response.Body.Errors));
                }

                // If Success or its Namespaces is null, the resulting exception is caught below
                // and reported as a message.
                return (response.Body.Success.Namespaces.Select(cnd => new CloudNamespaceDto {Id = cnd.Id, Name = cnd.Name}), Enumerable.Empty<string>());
            }
            catch (Exception e)
            {
                return (Enumerable.Empty<CloudNamespaceDto>(), ToMessageEnumerable(e.Message));
            }
        }

        async Task<(Guid NamespaceId, IEnumerable<string> Errors)> IAdminCenterClientNamespacesWrapper.CreateAsync(Guid organization, string name, string accessToken)
        {
            using var factory = new TransientApiClientFactory<IAdminCenterClient, Valvilio.AdminCenter.Client.AdminCenterClient>(_config);

            using var client = factory.CreateWithExistingAuthentication(accessToken);

            // The organization goes inside the request body, not in the route.
            var requestBody = new NamespaceCreateRequest
            {
                NamespaceProperty = new NamespaceCreateDto
                {
                    Name = name,
                    Organization = organization
                },
            };

            try
            {
                var response = await client.Namespaces.PostAsync(requestBody).ConfigureAwait(false);
                if (response.Errors?.Count > 0)
                {
                    return (Guid.Empty, ToErrorEnumerable(response.Errors));
                }

                // Reaching here means no errors were reported, so Success is expected to carry the
                // new namespace's id.
                return (response.Success.NamespaceProperty.Id, Enumerable.Empty<string>());
            }
            catch (Exception ex)
            {
                return (Guid.Empty, ToMessageEnumerable(ex.Message));
            }
        }
    }
}
