/*
 * Declares building a candidate connection object between a source and a destination connector.
 */
using TelriRa.AutomationPortal.Api.Connection;

namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
   internal interface IPossibleConnectionCreator
   {
      IConnectionObject CreatePossibleConnection(IConnector source, IConnector destination);
   }
}
