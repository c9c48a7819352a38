namespace TelriRa.AutomationPortal.Api.Script
{
    /// <summary>
    /// CommandService is the implementation exported to MEF under this contract.
    /// </summary>
    public interface ICommandService
    {
        /// <summary>
        /// Executes the command of the portal object's device whose trigger is <paramref name="triggerName"/>.
        /// </summary>
        void ExecuteTrigger(string triggerName, object context);
    }
}
