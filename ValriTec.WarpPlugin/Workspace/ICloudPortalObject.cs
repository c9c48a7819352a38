/*
 * Adds a settable user login display name and organization to the cloud service portal object.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;

namespace TelriRa.ValriTec.WarpPlugin.Workspace
{
    public interface ICloudPortalObject : ICloudServicePortalObject
    {
        string UserLoginDisplayName { get; set; }

        OrganizationDto Organization { get; set; }
    }
}
