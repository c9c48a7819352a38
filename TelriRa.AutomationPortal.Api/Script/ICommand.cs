/*
 * Declares a named command with a trigger that runs on portal objects it reports supporting.
 */
using TelriRa.AutomationPortal.Api.Data;

namespace TelriRa.AutomationPortal.Api.Script
{
    public interface ICommand
    {
        string Name { get; }
        string Trigger { get; }

        void Execute(IPortalObject target);

        bool SupportsTarget(IPortalObject target);
    }
}
