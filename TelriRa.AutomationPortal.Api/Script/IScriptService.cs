namespace TelriRa.AutomationPortal.Api.Script
{
    public interface IScriptService
    {
        /// <summary>
        /// Gives a runner that holds the script objects of all <see cref="IScriptObjectProvider"/>s, each with the given context.
        /// </summary>
        IScriptRunner GetScriptRunner(object scriptContext);
    }
}
