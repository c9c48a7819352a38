/*
 * For an Ix portal object, sets its cloud configuration from a namespace id and reads its tags as
 * cloud tag DTOs.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;
using TelriRa.AutomationPortal.Api.Data;
using System;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    public interface IIxCloudService
    {
        Task SetCloudConfiguration(IPortalObject ixPortalObject, Guid namespaceId);
        Task<CloudTagDto[]> GetIxTags(IPortalObject ixPortalObject);
    }
}
