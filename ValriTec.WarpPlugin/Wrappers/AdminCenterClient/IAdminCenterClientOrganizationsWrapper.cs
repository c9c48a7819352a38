/*
 * Fetches organizations for an access token, returning them with a list of error strings in an
 * unnamed pair.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient
{
    public interface IAdminCenterClientOrganizationsWrapper
    {
        Task<(IEnumerable<OrganizationDto>, IEnumerable<string>)> GetAsync(
            string accessToken);
    }
}
