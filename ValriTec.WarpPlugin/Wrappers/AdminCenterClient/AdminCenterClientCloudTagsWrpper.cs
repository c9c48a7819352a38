/*
 * Wraps the admin center client's cloud tag calls so callers receive a pair of successes and
 * failure messages instead of exceptions or raw responses. Each call builds a new client factory
 * and client from the stored config and an existing access token, and disposes both afterwards.
 * API errors or a thrown exception's message go into the failures list, with an empty success
 * list. A MEF-exported provider creates a wrapper for a given API URI.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;
using TelriRa.ValriTec.WarpPlugin.Extensions;
using Valvilio.AdminCenter.Client;
using Valvilio.AdminCenter.Client.Models;
using CloudTagDto = TelriRa.ValriTec.WarpPlugin.Dtos.CloudTagDto;
using Valvilio.BaseApiClient.Abstractions.Config;
using Valvilio.BaseApiClient.Autorest;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient
{
  #region Implementation

  internal class AdminCenterClientCloudTagsWrapper : IAdminCenterClientCloudTagsWrapper
  {
    #region Constructors

    public AdminCenterClientCloudTagsWrapper(Uri apiUri)
    {
      // Correlation logging is switched off for every client built from this config, which is the
      // only state the calls share.
      _config = new ApiClientConfig() { BaseUri = apiUri, EnableCorrelationLogging = false };
    }

    #endregion

    async Task<(IEnumerable<CloudTagDto> Success, IEnumerable<string> Failures)> IAdminCenterClientCloudTagsWrapper.GetAsync(Guid namespaceId, string accessToken)
    {
      // The factory and client live only for this call and are disposed on exit, so no client
      // outlives a single request.
      using (var clientFactory = new TransientApiClientFactory<IAdminCenterClient, Valvilio.AdminCenter.Client.AdminCenterClient>(_config))
      using (var client = clientFactory.CreateWithExistingAuthentication(accessToken))
      {
        try
        {
          var result = await client.CloudTags.GetWithHttpMessagesAsync(namespaceId:namespaceId).ConfigureAwait(false);

          // A non-empty error list takes precedence, and any Success payload in the same response
          // is then ignored.
          if ((result.Body.Errors is not null) && (result.Body.Errors.Count > 0))
          {
            return (Enumerable.Empty<CloudTagDto>(), AdminCenterClientHelper.ToErrorEnumerable(result.Body.Errors));
          }

          return (result.Body.Success.CloudTags.ToCloudTagDtos(), Enumerable.Empty<string>());
        }
        catch (Exception exception)
        {
          // Any exception, including one from a null Body or Success, is turned into a
          // single-message failure rather than propagating.
          return (Enumerable.Empty<CloudTagDto>(), AdminCenterClientHelper.ToMessageEnumerable(exception.Message));
        }
      }
    }

    async Task<(IEnumerable<CloudTagDto> Success, IEnumerable<string> Failures)> IAdminCenterClientCloudTagsWrapper.CreateBatchAsync(List<CloudTagDto> cloudTagsToCreate, Guid namespaceId, string projectName, string accessToken)
    {
      // The request is built before the try block, so exceptions thrown while converting the tags
      // are not caught here and reach the caller.
      var request = new CloudTagsCreateRequest()
      {
        CloudTags = cloudTagsToCreate.ToValvilioCloudTagCreateDtos(namespaceId, projectName).ToList()
      };

      using (var clientFactory = new TransientApiClientFactory<IAdminCenterClient, Valvilio.AdminCenter.Client.AdminCenterClient>(_config))
      using (var client = clientFactory.CreateWithExistingAuthentication(accessToken))
      {
        try
        {
          var result = await client.CloudTags.CreateBatchWithHttpMessagesAsync(body:request).ConfigureAwait(false);

          if ((result.Body.Errors is not null) && (result.Body.Errors.Count > 0))
          {
            return (Enumerable.Empty<CloudTagDto>(), AdminCenterClientHelper.ToErrorEnumerable(result.Body.Errors));
          }

          return (result.Body.Success.CloudTags.ToCloudTagDtos(), Enumerable.Empty<string>());
        }
        catch (Exception exception)
        {
          return (Enumerable.Empty<CloudTagDto>(), AdminCenterClientHelper.ToMessageEnumerable(exception.Message));
        }
      }
    }
    #region Private data

    private readonly ApiClientConfig _config;

    #endregion
  }

  #endregion
  #region Default implementation

  [Export(typeof(IAdminCenterClientApiProvider<IAdminCenterClientCloudTagsWrapper>))]
  internal class AdminCenterClientCloudTagsWrapperProvider : IAdminCenterClientApiProvider<IAdminCenterClientCloudTagsWrapper>
  {
    /// <summary>
    /// Each Provide call returns a new wrapper with its own config for that URI.
    /// </summary>
    public IAdminCenterClientCloudTagsWrapper Provide(Uri apiUri) => new AdminCenterClientCloudTagsWrapper(apiUri);
  }

  #endregion
}
