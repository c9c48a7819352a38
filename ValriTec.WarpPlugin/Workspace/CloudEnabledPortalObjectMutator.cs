/*
 * Adjusts portal objects that report themselves as cloud-enabled, at the points where they are
 * created, pasted, imported or change version. On creation it asks the namespace service to add
 * default properties and then gives the object a communication port named "Cloud" if it has none.
 * Paste and import only clear the namespace through the service. A version change is split into a
 * pre and a post call: the first removes the defaults and the port, the second restores them. The
 * namespace service is injected lazily, so it is only resolved on the first hook that uses it.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using TelriRa.ValriTec.WarpPlugin.Services;
using TelriRa.ValriTec.WarpPlugin.Utilities;
using TelriRa.AutomationPortal.Api.AutomationSolution;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Workspace;
using TelriRa.ValriTec.WarpPlugin.Extensions;

namespace TelriRa.ValriTec.WarpPlugin.Workspace
{
    [Export(typeof(IPortalObjectMutator))]
    internal sealed class CloudEnabledPortalObjectMutator : IPortalObjectMutator
    {
        private readonly Lazy<INamespaceService> _namespaceService;
        private const string CloudPortName = "Cloud";

        [ImportingConstructor]
        public CloudEnabledPortalObjectMutator(Lazy<INamespaceService> namespaceService)
        {
            _namespaceService = namespaceService;
            
            Assert.IsNotNull(namespaceService);
        }

        public bool Supports(IPortalObject portalObject)
        {
            // Support is decided solely by the object's cloud-enabled flag.
            return portalObject.IsCloudEnabled();
        }

        Task IPortalObjectMutator.MutateOnCreateAsync(IPortalObject portalObject)
        {
            _namespaceService.Value.AddDefaultProperties(portalObject);
            AddCommunicationPort(portalObject);
            return Task.CompletedTask;
        }

        Task<bool> IPortalObjectMutator.MutateOnCreatedAsync(IPortalObject portalObject)
        {
            // Nothing is changed after creation, and the hook always reports true.
            return Task.FromResult(true);
        }

        Task IPortalObjectMutator.MutateOnLoadAsync(IPortalObject portalObject)
        {
            return Task.CompletedTask;
        }

        Task IPortalObjectMutator.MutateOnPasteAsync(IPortalObject portalObject)
        {
            return _namespaceService.Value.ClearNamespace(portalObject);
        }
        
        Task IPortalObjectMutator.MutateOnImportAsync(IPortalObject portalObject)
        {
            return _namespaceService.Value.ClearNamespace(portalObject);
        }
        
        public Task MutateOnVersionChangeAsync(IPortalObject portalObject, bool preVersionChange)
        {
            // Objects that are not property owners are left untouched in both the pre and the post
            // phase.
            if (!(portalObject is IPropertyOwner pPropertyOwner))
                return Task.CompletedTask;

            // With true, the defaults and port are removed before the change. With false, they are
            // added back afterwards, so a pair of calls leaves the object as it was created.
            if (preVersionChange)
            {
                _namespaceService.Value.RemoveDefaultProperties(portalObject);
                
                RemoveCommunicationPort(portalObject);
            }
            else
            {
                _namespaceService.Value.AddDefaultProperties(portalObject);
                AddCommunicationPort(portalObject);
            }

            return Task.CompletedTask;
        }

        private static void AddCommunicationPort(IPortalObject portalObject)
        {
            if (!(portalObject is IConnectablePortalObject obj))
            {
                return;
            }

            // Creation and a post-version-change call can both reach this method, so the lookup
            // keeps the object to a single "Cloud" port.
            if (GetCommunicationPort(portalObject) != null) return;

            obj.AddCommunicationPort(
                new CustomPort
                {
                    PortName = CloudPortName
                });
        }

        private static void RemoveCommunicationPort(IPortalObject portalObject)
        {
            if (!(portalObject is IConnectablePortalObject obj))
            {
                return;
            }

            // When no port carries the name, nothing is removed.
            var port = GetCommunicationPort(portalObject);
            if (port != null)
            {
                obj.RemoveCommunicationPort(port);
            }
        }

        private static ICommunicationPort GetCommunicationPort(IPortalObject portalObject)
        {
            var connectablePortalObject = portalObject as IConnectablePortalObject;
            if (connectablePortalObject == null)
            {
                return null;
            }

            // The match is an exact, case-sensitive string comparison on PortName, and the first
            // match wins if several ports share the name.
            return connectablePortalObject.CommunicationPorts.FirstOrDefault(a => a.PortName == CloudPortName);
        }
    }
}
