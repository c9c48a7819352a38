/*
 * Builds portal objects from devices by dispatching to a creator provider chosen by the device's
 * runtime type, then running follow-up steps on the result. CreateAsync registers issue owners,
 * copies device properties into BOM containers, sets the newer-version flag, attaches external
 * tools and finally applies creation mutations. CreateFromImportAsync runs only the provider's
 * import path and the mutation step.
 */
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Devices.ExternalTools;
using TelriRa.AutomationPortal.Api.Composition;
using TelriRa.AutomationPortal.Api.Issues;
using TelriRa.AutomationPortal.DeviceVersionSelection;
using TelriRa.Localization;
using TelriRa.CommonSystemServices.Assertion;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace TelriRa.AutomationPortal.Data.Private
{
    [Export(typeof(IPortalObjectCreatorService))]
    sealed class PortalObjectCreatorService : IPortalObjectCreatorService
    {
        readonly IExternalToolService _externalToolService;

        readonly IUpgradeDeviceService _upgradeService;

        readonly TypeBasedProviders<IPortalObjectCreatorProvider> _providers;

        readonly IPortalObjectMutatorService _portalObjectMutatorService;
        readonly IIssueService _issueService;

        [ImportingConstructor]
        public PortalObjectCreatorService([ImportMany]IEnumerable<IPortalObjectCreatorProvider> providers, IExternalToolService externalToolService, IUpgradeDeviceService upgradeService, IPortalObjectMutatorService portalObjectMutatorService, IIssueService issueService)
        {
            _externalToolService = externalToolService;
            _upgradeService = upgradeService;
            // Providers are indexed by each one's SupportedType, so later lookups match against
            // the concrete device type.
            _providers = new TypeBasedProviders<IPortalObjectCreatorProvider>(providers, provider => provider.SupportedType);
            this._portalObjectMutatorService = portalObjectMutatorService;
            this._issueService = issueService;
        }

        public async Task<IPortalObject> CreateAsync(IDevice device)
        {
            IPortalObject portalObject;

            Assert.IsNotNull(device, Strings.ArgumentIsNull(nameof(device)));

            // Lookup uses device.GetType(), the runtime type, not the declared IDevice type.
            portalObject = _providers.Provide(device.GetType(), true).Create(device);

            if (portalObject is IHaveIssues issueOwner)
            {
               _issueService.Register(issueOwner);
            }

            if (portalObject is IBomItemContainer bomItemContainer)
            {
                // Only objects that implement IBomItemContainer receive the device's properties;
                // others get none of them.
                bomItemContainer.Properties.AddRange(device.Properties);
            }

            // The flag is set before mutation runs, so mutators see the upgrade state.
            portalObject.NewerDeviceVersionExists = _upgradeService.UpdatesExist(portalObject);

            _externalToolService.AddExternalTools(portalObject, null);

            // Mutation is awaited last, after registration, property copy and tool setup, so
            // mutators work on the fully prepared object.
            await _portalObjectMutatorService.MutateOnCreateAsync(portalObject);

            return portalObject;
        }

        public async Task<IPortalObject> CreateFromImportAsync(IDevice device, string[] projectPaths, bool absolutePath)
        {
            IPortalObject portalObject;
            Assert.IsNotNull(device, Strings.ArgumentIsNull(nameof(device)));

            // The import path hands the project paths and the absolute-path flag to the provider
            // and skips issue registration, property copy, the upgrade check and external tools.
            portalObject = _providers.Provide(device.GetType(), true).CreateFromImport(device, projectPaths, absolutePath);

            await _portalObjectMutatorService.MutateOnCreateAsync(portalObject);

            return portalObject;
        }
    }
}
