/*
 * Supplies WCF service instances from a MEF CompositionContainer. Each request builds an import
 * definition from the service type's contract name and type identity, asks the container for
 * matching exports and returns the first one's value. It throws InvalidOperationException when
 * nothing matches. On release, an instance that implements IDisposable is disposed.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;

namespace TelriRa.CoDeSysPlugin.Composition
{
    public class ComposedInstanceProvider : IInstanceProvider
    {
        private readonly Type m_ServiceType;
        private readonly CompositionContainer m_Container;

        public ComposedInstanceProvider(Type serviceType, CompositionContainer container)
        {
            m_ServiceType = serviceType;
            m_Container = container;
        }

        public object GetInstance(InstanceContext instanceContext)
        {
            var export = GetServiceExport();
            if (export == null)
            {
                throw new InvalidOperationException();
            }
            return export.Value;
        }

        public object GetInstance(InstanceContext instanceContext, System.ServiceModel.Channels.Message message)
        {
            return GetInstance(instanceContext);
        }

        /// <summary>
        /// Disposal depends only on the instance implementing IDisposable, not on whether the
        /// container created it as shared.
        /// </summary>
        public void ReleaseInstance(InstanceContext instanceContext, object instance)
        {
            var disposable = instance as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }

        private Export GetServiceExport()
        {
            var importDefinition = new ContractBasedImportDefinition(
                AttributedModelServices.GetContractName(m_ServiceType),
                AttributedModelServices.GetTypeIdentity(m_ServiceType),
                null,
                ImportCardinality.ZeroOrMore,
                true, // Export must match the metadata view, if present.
                true, // The export is required to be shared.
                CreationPolicy.Any); // Accept exports that were either shared or not shared.

            // With ZeroOrMore cardinality, an empty result comes back as an empty sequence, so
            // FirstOrDefault yields null and GetInstance throws. When several exports match, only
            // the first is used.
            return m_Container.GetExports(importDefinition).FirstOrDefault();
        }
    }
}
