/*
 * Namespace calls within one organization: look up namespaces by name or create one, each
 * returning its result together with a list of error messages.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient
{
    public interface IAdminCenterClientNamespacesWrapper
    {
        Task<(IEnumerable<CloudNamespaceDto> Namespaces, IEnumerable<string> Errors)> GetAsync(
            Guid organizationId, string namespaceName, string accessToken);

        Task<(Guid NamespaceId, IEnumerable<string> Errors)> CreateAsync(
            Guid organizationId,
            string namespaceName,
            string accessToken);
    }
}
