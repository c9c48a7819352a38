/*
 * Holds one process-wide CompositionContainer in a static field. The getter returns null until
 * SetCompositionContainer has been called, and a later call replaces the container.
 */
using System.ComponentModel.Composition.Hosting;

namespace TelriRa.CoDeSysPlugin.Composition
{
    internal static class ComposedServiceHosts
    {
        private static CompositionContainer m_Container;

        internal static CompositionContainer CompositionContainer
        {
            get
            {
                return m_Container;
            }
        }

        internal static void SetCompositionContainer(CompositionContainer container)
        {
            m_Container = container;
        }
    }
}
