/*
 * Adds external tools to portal objects of its one supported type, using the given tool arguments.
 */
using System;
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Devices.ExternalTools
{
    public interface IExternalToolProvider
    {
        Type SupportedType { get; }
        
        void AddExternalTools(IPortalObject portalObject, IExternalToolArgs args);
    }
}
