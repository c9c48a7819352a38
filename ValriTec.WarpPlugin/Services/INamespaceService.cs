/*
 * Manages the cloud namespace tied to a portal object: read, set or clear it, add or remove its
 * default properties, and check it either against a given set of existing ids or remotely in
 * ValriTec with an access token. CreateCloudNamespaceAsync and RetrieveCloudNamespacesAsync
 * instead work directly from an API URI, a token and an organization id.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;
using TelriRa.ValriTec.WarpPlugin.Workspace;
using TelriRa.AutomationPortal.Api.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    public interface INamespaceService
    {
        CloudNamespaceDto GetNamespace(IPortalObject portalObject);

        Task SetNamespace(IPortalObject portalObject, CloudNamespaceDto namespaceDto);

        Task ClearNamespace(IPortalObject portalObject);

        void AddDefaultProperties(IPortalObject portalObject);
        void RemoveDefaultProperties(IPortalObject portalObject);
        /// <summary>
        /// Returns an unnamed flag-and-text pair, unlike the named IsNamespaceValid and Reason pair
        /// of ValidateNamespace.
        /// </summary>
        Task<(bool, string)> ValidateNamespaceExistsInValriTecAsync(ICloudPortalObject cloudPortalObject, IPortalObject portalObject, string accessToken);
        (bool IsNamespaceValid, string Reason) ValidateNamespace(IPortalObject portalObject, IEnumerable<Guid> existingNamespaceIds);
        Task<Guid> CreateCloudNamespaceAsync(Uri apiUri, string accessToken, Guid organizationId, string namespaceName);
        Task<IEnumerable<CloudNamespaceDto>> RetrieveCloudNamespacesAsync(Uri apiUri, string accessToken, Guid organizationId);
    }
}
