/*
 * Reads and uploads cloud tags against an API URI with an access token; reads are keyed by
 * namespace id, while uploads take a device, an organization id and a namespace.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    public interface ICloudTagService
    {
        Task<IEnumerable<CloudTagDto>> RetrieveCloudTagsAsync(Uri apiUri, string accessToken, Guid namespaceId);
        Task UploadCloudTagsAsync(Uri apiUri, string accessToken, CloudDeviceDto device, Guid organizationId, CloudNamespaceDto cloudNamespaceDto);
    }
}
