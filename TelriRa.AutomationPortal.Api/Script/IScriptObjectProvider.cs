namespace TelriRa.AutomationPortal.Api.Script
{
    /// <summary>
    /// Gives a new script object for each script run.
    /// </summary>
    public interface IScriptObjectProvider
    {
        /// <summary>
        /// A fresh object for each call keeps recorded script actions apart between runs.
        /// </summary>
        IScriptObject Provide();
    }
}
