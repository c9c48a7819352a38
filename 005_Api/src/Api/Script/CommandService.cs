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
            if (portalObject == null)
                return;
            var command = portalObject.Device.Commands.FirstOrDefault(c => c.Trigger.ToUpper() == triggerName.ToUpper());
            command?.Execute(portalObject);
        }

        private readonly IScriptService m_scriptService;
    }
}
