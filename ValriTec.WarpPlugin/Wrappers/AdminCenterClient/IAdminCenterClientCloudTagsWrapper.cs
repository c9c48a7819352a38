/*
 * Cloud tag calls for one namespace with an access token: fetch its tags, or create a batch under
 * a project name; each call returns the tags obtained together with failure messages.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient
{
    public interface IAdminCenterClientCloudTagsWrapper
    {
        Task<(IEnumerable<CloudTagDto> Success, IEnumerable<string> Failures)> GetAsync(
            Guid namespaceId, string accessToken);

        Task<(IEnumerable<CloudTagDto> Success, IEnumerable<string> Failures)> CreateBatchAsync(
            List<CloudTagDto> cloudTagsToCreate, Guid namespaceId, string projectName, string accessToken);
    }
}
