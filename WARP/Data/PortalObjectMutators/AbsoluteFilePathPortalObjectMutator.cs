/*
 * Resolves the absolute configuration-template path of every HMI protocol target on a connectable
 * portal object, using the device resource service and the object's device. The class is exported
 * to MEF as an IPortalObjectMutator, and Supports restricts it to IConnectablePortalObject
 * instances. Of the lifecycle hooks, only load and paste change anything. The created hook reports
 * true, and all others return completed tasks without side effects.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Workspace;

namespace TelriRa.AutomationPortal.Data.PortalObjectMutators
{
    [Export(typeof(IPortalObjectMutator))]
    public class AbsoluteFilePathPortalObjectMutator : IPortalObjectMutator
    {
        private readonly IDeviceResourceService deviceResourceService;

        [ImportingConstructor]
        public AbsoluteFilePathPortalObjectMutator(IDeviceResourceService deviceResourceService)
        {
            this.deviceResourceService = deviceResourceService;
        }

        public bool Supports(IPortalObject portalObject)
        {
            return portalObject is IConnectablePortalObject;
        }

        public Task MutateOnCreateAsync(IPortalObject portalObject)
        {
            return Task.CompletedTask;
        }

        public Task<bool> MutateOnCreatedAsync(IPortalObject portalObject)
        {
            // Makes no changes and returns true unconditionally.
            return Task.FromResult(true);
        }

        public Task MutateOnLoadAsync(IPortalObject portalObject)
        {
            // Load and paste are the only hooks that resolve the path, so objects that are created
            // or imported keep whatever AbsoluteCfgFileTemplatePath they already had.
            MutateAbsoluteFilePath(portalObject);
            return Task.CompletedTask;
        }

        public Task MutateOnPasteAsync(IPortalObject portalObject)
        {
            MutateAbsoluteFilePath(portalObject);
            return Task.CompletedTask;
        }

        public Task MutateOnImportAsync(IPortalObject portalObject)
        {
            return Task.CompletedTask;
        }

        public Task MutateOnVersionChangeAsync(IPortalObject portalObject, bool preVersionChange)
        {
            return Task.CompletedTask;
        }

        private void MutateAbsoluteFilePath(IPortalObject portalObject)
        {
            // Repeats the Supports check, so a direct call with a non-connectable object returns
            // without doing anything.
            if (!(portalObject is IConnectablePortalObject connectablePortalObject))
                return;

            // Walks ports, then their protocols, then the protocol targets. Ports that are not the
            // concrete CommunicationPort type and targets that are not HmiProtocolTarget are
            // skipped. If any level is empty, nothing is changed.
            var hmiProtocolTargets = connectablePortalObject.CommunicationPorts.OfType<CommunicationPort>()
                                                                                .SelectMany(communicationPort => communicationPort.Protocols)
                                                                                .SelectMany(protocol => protocol.ProtocolTargets)
                                                                                .OfType<HmiProtocolTarget>();


            // Overwrites any existing absolute path. Each target's relative path is resolved
            // against the Device of the outer portal object, not anything on the port or protocol.
            foreach (var protocolTarget in hmiProtocolTargets)
                protocolTarget.AbsoluteCfgFileTemplatePath = deviceResourceService.GetAbsoluteResourcePath(protocolTarget.RelativeCfgFileTemplatePath,
                                                                                                           portalObject.Device);
        }
    }
}
