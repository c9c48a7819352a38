/*
 * Builds a driver name that does not collide with names already used by the given connections. It
 * collects both driver names of each connection and hands them, with the default name, to the
 * injected unique-name creator.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api.Connection;
using TelriRa.AutomationPortal.Api.Naming;

namespace TelriRa.CoDeSysDeviceTypePlugin
{
    [Export(typeof(ICoDeSysNameService))]
    public class CoDeSysNameService : ICoDeSysNameService
    {
        private readonly IUniqueNameCreator m_UniqueNameCreator;

        [ImportingConstructor]
        public CoDeSysNameService(IUniqueNameCreator uniqueNameCreator)
        {
            m_UniqueNameCreator = uniqueNameCreator;
        }

        public string GetUniqueDriverName(IEnumerable<ConnectionObject> connections, string defaultName)
        {
            if (connections == null)
            {
                throw new System.ArgumentNullException(nameof(connections));
            }

            var connectionDriverNames = new List<string>();

            foreach (var connection in connections)
            {
                // Both ends are added, so a name used on either side of any connection counts as
                // taken.
                connectionDriverNames.Add(connection.FirstDriverName);
                connectionDriverNames.Add(connection.SecondDriverName);
            }

            return m_UniqueNameCreator.Create(defaultName, connectionDriverNames);
        }
    }
}
