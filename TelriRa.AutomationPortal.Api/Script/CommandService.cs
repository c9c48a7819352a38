/*
 * Runs the device command whose trigger name matches a given name, for a context that must be a
 * PortalObject.
 */
namespace TelriRa.AutomationPortal.Api.Script
{
    using System.ComponentModel.Composition;
    using System.Linq;

    using Data;

    [Export(typeof(ICommandService))]
    public class CommandService : ICommandService
    {
        [ImportingConstructor]
        public CommandService(IScriptService scriptService)
        {
            this.m_scriptService = scriptService;
        }

        public void ExecuteTrigger(string triggerName, object context)
        {
            var portalObject = context as PortalObject;
            // A null context, or one that is not a PortalObject, is ignored.
            if (portalObject == null)
                return;
            // Matching ignores case, so "Start" finds a command whose trigger is "start". With no
            // match, nothing runs.
            var command = portalObject.Device.Commands.FirstOrDefault(c => string.Equals(c.Trigger, triggerName, System.StringComparison.OrdinalIgnoreCase));
            command?.Execute(portalObject);
        }

        private readonly IScriptService m_scriptService;
    }
}
