/*
 * Exported through MEF as an IScriptObjectProvider; each Provide call builds a fresh
 * SolutionPropertiesScriptObject, so no instance is shared between callers.
 */
using System.ComponentModel.Composition;
using TelriRa.AutomationPortal.Api;
using TelriRa.AutomationPortal.Api.Script;
using TelriRa.AutomationPortal.Api.AutomationSolution.Script;


namespace TelriRa.AutomationPortal.AutomationSolution.Private.Script
{
    [Export(typeof(IScriptObjectProvider))]
    public class SolutionPropertiesScriptObjectProvider : IScriptObjectProvider
    {
        public IScriptObject Provide()
        {
            return new SolutionPropertiesScriptObject();
        }
    }
}
