/*
 * Lists the organizations visible to an access token, and checks or fills in a portal object's
 * organization; the check and fill methods each return a success flag with a failure message.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;
using TelriRa.ValriTec.WarpPlugin.Workspace;
using TelriRa.AutomationPortal.Api.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    public interface IOrganizationService
    {
        Task<IEnumerable<OrganizationDto>> RetrieveCloudOrganizationsAsync(Uri apiUri, string accessToken);
        Task<(bool success, string failedMessage)> ValidateCloudOrganizationAsync(string accessToken, IPortalObject portalObject);
        /// <summary>
        /// This overload takes the cloud portal object itself, which carries a settable
        /// Organization property.
        /// </summary>
        Task<(bool success, string failedMessage)> ValidateCloudOrganizationAsync(string accessToken, ICloudPortalObject cloudPortalObject);
        Task<(bool success, string failedMessage)> FillInCloudOrganizationAsync(string accessToken, ICloudPortalObject cloudPortalObject);
    }
}
