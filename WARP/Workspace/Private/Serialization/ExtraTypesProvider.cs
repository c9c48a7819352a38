/*
 * Exported through MEF as an IExtraTypesProvider, it supplies the workspace model types
 * Connection, Line and WorkspaceDevice for serialization.
 */
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using System.ComponentModel.Composition;

namespace TelriRa.AutomationPortal.Workspace.Private.Serialization
{
    [Export(typeof(IExtraTypesProvider))]
    class ExtraTypesProvider : IExtraTypesProvider
    {
        public ExtraTypesProvider()
        {

        }

        public System.Type[] ExtraTypes
        {
            get
            {
                // A new array is built on each read, so a caller changing it affects no other
                // caller.
                return new [] { typeof(Connection), typeof(Line), typeof(WorkspaceDevice) };
            }
        }
    }
}
