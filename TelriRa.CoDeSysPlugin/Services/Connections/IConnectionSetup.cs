/*
 * Contract that configures a set of connection descriptions and returns a map from string keys to
 * Guids, and reports whether a given connection is supported.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelriRa.CoDeSysPlugin.Contract.Connection;

namespace TelriRa.CoDeSysPlugin.Services.Connections
{
    public interface IConnectionSetup
    {
        Dictionary<string, System.Guid> ConfigureConnections(IEnumerable<ConnectionDto> connections);

        bool IsSupported(ConnectionDto connectionDto);

    }
}
