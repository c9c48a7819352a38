/*
 * A ServiceHost that keeps the service type and container. Just before opening, it adds a
 * ComposedServiceBehavior unless the description already has one, so the behavior is present once
 * before the base opening logic runs.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.ServiceModel;

namespace TelriRa.CoDeSysPlugin.Composition
{
    public class ComposedServiceHost : ServiceHost
    {
        private readonly Type m_ServiceType;
        private readonly CompositionContainer m_Container;

        public ComposedServiceHost(Type serviceType, CompositionContainer container, params Uri[] baseAddresses)
            : base(serviceType, baseAddresses)
        {
            m_ServiceType = serviceType;
            m_Container = container;
        }

        protected override void OnOpening()
        {
            if (Description.Behaviors.Find<ComposedServiceBehavior>()==null)
                             {
                Description.Behaviors.Add(new ComposedServiceBehavior(m_ServiceType, m_Container));
            }
            
            base.OnOpening();
}
}
}
