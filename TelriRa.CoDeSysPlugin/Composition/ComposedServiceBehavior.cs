/*
 * A WCF service behavior that routes instance creation through a container. The constructor builds
 * one ComposedInstanceProvider for the service type. When dispatch behaviors are applied, that
 * single provider is assigned to the dispatch runtime of each endpoint on each ChannelDispatcher
 * of the host. Validation and binding parameters are left untouched.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition.Hosting;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace TelriRa.CoDeSysPlugin.Composition
{
    public class ComposedServiceBehavior : IServiceBehavior
    {
        private readonly IInstanceProvider m_InstanceProvider;

        public ComposedServiceBehavior(Type serviceType,
            CompositionContainer container)
        {
            m_InstanceProvider = new ComposedInstanceProvider(serviceType, container);
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            if (serviceHostBase == null)
            {
                throw new ArgumentNullException("serviceHostBase");
            }

            foreach (ChannelDispatcherBase dispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                // Dispatchers that are not ChannelDispatcher expose no endpoint list here, so they
                // are skipped and keep their own instance provider.
                ChannelDispatcher dispatcher = dispatcherBase as ChannelDispatcher;
                if (dispatcher != null)
                {
                    foreach (EndpointDispatcher ed in dispatcher.Endpoints)
                    {
                        ed.DispatchRuntime.InstanceProvider = m_InstanceProvider;
                    }
                }
            }
        }
    }
}
