/*
 * Root context with no parent, named and imaged after the External exposure kind; FullName for its
 * children leaves its name out.
 */
using TelriRa.AutomationPortal.Api.Builder;
using TelriRa.AutomationPortal.Api.Variables;

namespace TelriRa.AutomationPortal.Variables.ViewModels.Contexts
{
    internal class ProjectVariableContext : VariableContext
    {
        public ProjectVariableContext()
            : base(Exposure.ExposureKind.External.ToString(), Exposure.ExposureKind.External.ToString(), null)
        {
        }
    }
}
