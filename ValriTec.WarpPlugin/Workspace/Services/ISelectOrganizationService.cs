/*
 * Chooses an organization from a given list asynchronously, reporting the outcome as a
 * SelectOrganizationResult from the dialog results namespace.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;
using TelriRa.ValriTec.WarpPlugin.DialogResults;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace TelriRa.ValriTec.WarpPlugin.Workspace.Services
{
    public interface ISelectOrganizationService
    {
        Task<SelectOrganizationResult> SelectOrganizationAsync(
            IEnumerable<OrganizationDto> organizations);
    }
}
