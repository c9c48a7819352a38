using TelriRa.ValriTec.WarpPlugin.Dtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient
{
    public interface IAdminCenterClientNamespacesWrapper
    {
        Task<(IEnumerable<CloudNamespaceDto>, IEnumerable<string>)> GetAsync(
            Guid organizationId, string namespaceName, string accessToken);

        Task<(Guid, IEnumerable<string>)> CreateAsync(
            Guid organizationId,
            string namespaceName,
            string accessToken);
    }
}
