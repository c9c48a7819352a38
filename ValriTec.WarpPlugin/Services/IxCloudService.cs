using TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Providers;
using TelriRa.ValriTec.WarpPlugin.Authentication.AssociatedObjects;
using TelriRa.ValriTec.WarpPlugin.Dtos;
using TelriRa.AutomationPortal.Api.AssociatedObject;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Interfaces;
using Valvilio.IXExtension.CloudConfigurationContract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.Services
{
    using System.ComponentModel.Composition;

    /// <summary>Provides the ability to get/set the cloud configuration on an ix-device.</summary>
    [Export(typeof(IIxCloudService))]
    internal partial class IxCloudService : IIxCloudService
    {
        /// <summary>Project name for the IX project.</summary>
        public const string IxProjectName = "ix";

        /// <summary> Maximum number of namespaces.</summary>
        private const int MaxNamespaces = 1000;

        /// <summary>The associated object service.</summary>
        private readonly IAssociatedObjectService ixAssociatedObjectService;

        /// <summary>Initializes a new instance of the <see cref="IxCloudService"/> class.</summary>
        /// <param name="ixAssociatedObjectService">The ix associated object service.</param>
        [ImportingConstructor]
        public IxCloudService(IAssociatedObjectService ixAssociatedObjectService)
        {
            Utilities.Assert.IsNotNull(ixAssociatedObjectService);

            this.ixAssociatedObjectService = ixAssociatedObjectService;
        }

        /// <summary>Sets the cloud configuration of the ix project.</summary>
        /// <param name="ixPortalObject">The ix portal object.</param>
        /// <param name="namespaceId">The namespace identifier.</param>
        /// <returns>A task that completes when the configuration has been set.</returns>
        async Task IIxCloudService.SetCloudConfiguration(IPortalObject ixPortalObject, Guid namespaceId)
        {
            // Looks for external-tools support on the ix object, then on its parents.
            var supportsTools = this.ixAssociatedObjectService.GetFor<ISupportsExternalTools>(ixPortalObject, ExcludeNullObjectScope.YourselfAndParents);

            await Task.Run(() =>
            {
                // The blocking .Result runs on a pool thread inside Task.Run, not on the caller's
                // thread.
                var channelNumber = supportsTools.Start(IxProjectName + ".dll").Result;
                // The channel is disposed when the call ends, including when the call throws.
                using (var channel = supportsTools.GetChannel<ICloudConfigurationService>(channelNumber))
                {
                    channel.Service.SetCloudConfiguration(new CloudConfigurationDto(namespaceId));
                }
            });
        }

        /// <summary>Gets the IoT data sources.</summary>
        /// <param name="ixPortalObject"> The IX Portal Object.</param>
        /// <returns>DataSources.</returns>
        async Task<CloudTagDto[]> IIxCloudService.GetIxTags(IPortalObject ixPortalObject)
        {
            // Each tag gets a new random Id on every call, so Ids differ between calls and only
            // Name ties a tag to the device.
            var dataSources = await GetDataSources(this.ixAssociatedObjectService.GetFor<ISupportsExternalTools>(ixPortalObject, ExcludeNullObjectScope.YourselfAndParents));
            // A null result from GetDataSources gives an empty array, not null.
            return dataSources?.Select(p => new CloudTagDto
            {
                Id   = Guid.NewGuid(),
                Name = p.Name
            }).ToArray() ?? new CloudTagDto[] { };
        }

        /// <summary>Gets the data sources.</summary>
        /// <param name="supportsTools">The external tools support of the ix portal object.</param>
        /// <returns>Data Source.</returns>
        private static async Task<DataSourceDto[]> GetDataSources(ISupportsExternalTools supportsTools)
        {
            return await Task.Run(async () =>
            {
                // Starts the external tool named after IxProjectName and gets the channel number
                // used to reach it.
                var channelNumber = await supportsTools.Start(IxProjectName + ".dll");

                using (var channel = supportsTools.GetChannel<ICloudConfigurationService>(channelNumber))
                {
                    // The double cast avoids integer division. For example, 2500 sources give
                    // ceil(2.5) = 3 rounds, and 0 sources give no rounds and an empty array.
                    var rounds          = (int)Math.Ceiling(channel.Service.GetNumberOfDataSources() / (double)MaxNamespaces);
                    var dataSourceQueue = new List<DataSourceDto>();

                    for (var startIndex = 0; startIndex < rounds; startIndex++)
                    {
                        dataSourceQueue.AddRange(channel.Service.GetDataSources(startIndex, MaxNamespaces));
                    }

                    return dataSourceQueue.ToArray();
                }
            });
        }
    }
}
