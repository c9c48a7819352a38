/*
 * Fetches a namespace's cloud tags and batch-creates a device's cloud tags through an API wrapper
 * that the provider supplies for each API URI. Each operation awaits the wrapper call, logs its
 * inputs, then checks the error list in the result's second item and throws a ValriTecException
 * built from the first error. The service is exported and constructed through MEF.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.ValriTec.WarpPlugin.Dtos;
using TelriRa.ValriTec.WarpPlugin.Exceptions;
using TelriRa.ValriTec.WarpPlugin.Texts;
using TelriRa.ValriTec.WarpPlugin.Utilities;
using TelriRa.ValriTec.WarpPlugin.Wrappers.AdminCenterClient;
using TelriRa.AutomationPortal.Api.Logging;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    [Export(typeof(ICloudTagService))]
    internal class CloudTagService : ICloudTagService
    {
        private readonly IAdminCenterClientApiProvider<IAdminCenterClientCloudTagsWrapper> _tagsApiProvider;
        private readonly ILoggerFacade _loggerFacade;

        [ImportingConstructor]
        public CloudTagService(
            IAdminCenterClientApiProvider<IAdminCenterClientCloudTagsWrapper> tagsApiProvider,
            ILoggerFacade loggerFacade)
        {
            Assert.IsNotNull(tagsApiProvider, loggerFacade);
            _tagsApiProvider = tagsApiProvider;
            _loggerFacade = loggerFacade;
        }

        /// <summary>
        /// Logs whether the access token is empty rather than the token itself. A Guid.Empty tag ID
        /// is turned into an empty string so that it is left out, while the namespace ID is always
        /// printed.
        /// </summary>
        private void LogInfo(Uri apiUri, string accessToken, Guid namespaceId, string projectName, Guid tagId)
        {
            _loggerFacade.Info(
                $"{nameof(apiUri)}: " +
                $"{(apiUri == null ? null : apiUri.AbsoluteUri)}" +
                $", {(string.IsNullOrEmpty(accessToken) ? "Invalid access token" : "Valid access token")}" +
                $", {GetTextPart(nameof(namespaceId), namespaceId.ToString())}" +
                $", {GetTextPart(nameof(projectName), projectName)}" +
                $", {GetTextPart(nameof(tagId), tagId == Guid.Empty ? string.Empty : tagId.ToString())}",
                nameof(IAdminCenterClientApiProvider<IAdminCenterClientCloudTagsWrapper>),
                nameof(CloudTagService));
        }

        /// <summary>
        /// Returns an empty string for a null or empty value, so an omitted part still leaves its
        /// ", " separator in the log line.
        /// </summary>
        private static string GetTextPart(string variableName, string variableValue) =>
            $"{(string.IsNullOrEmpty(variableValue) ? string.Empty : $"{variableName}: {variableValue}")}";

       async Task<IEnumerable<CloudTagDto>> ICloudTagService.RetrieveCloudTagsAsync(
            Uri apiUri, string accessToken, Guid namespaceId)
        {
            var result = await _tagsApiProvider.Provide(apiUri).GetAsync(namespaceId, accessToken);
            LogInfo(apiUri, accessToken, namespaceId, string.Empty, Guid.Empty);

            // Throwing inside the loop means only the first error reaches the caller, and the
            // inputs have already been logged by then.
            foreach (var error in result.Item2)
                throw new ValriTecException(string.Format(PluginTexts.RetrieveCloudTagsFailed, error));

            return await Task.FromResult(result.Item1);
        }

        async Task ICloudTagService.UploadCloudTagsAsync(Uri apiUri, string accessToken,
            CloudDeviceDto cloudDeviceDto, Guid deviceSelectorInstanceId, CloudNamespaceDto cloudNamespaceDto)
        {
            // The namespace name is checked before the tag list is read or any request is made.
            if (string.IsNullOrWhiteSpace(cloudNamespaceDto.Name))
                throw new ValriTecException(PluginTexts.NamespaceNameIsEmpty ?? string.Empty);

            var cloudTags = cloudDeviceDto.CloudTags.ToList();
            // With no tags, the method returns without calling the API or logging anything.
            if (cloudTags.Count == 0)
                return;

            var results = await _tagsApiProvider.Provide(apiUri).CreateBatchAsync(
                cloudTags, cloudNamespaceDto.Id, cloudDeviceDto.ProjectName, accessToken);
            
            // The device selector instance ID is used only here, as the tag ID field of the log
            // line.
            LogInfo(apiUri, accessToken, cloudNamespaceDto.Id, cloudDeviceDto.ProjectName, deviceSelectorInstanceId);
            foreach (var error in results.Item2)
                throw new ValriTecException(string.Format(PluginTexts.UploadCloudTagsFailed, error));
        }
    }
}
