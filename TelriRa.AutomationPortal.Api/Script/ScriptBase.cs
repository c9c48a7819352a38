namespace TelriRa.AutomationPortal.Api.Script
{
    /// <summary>
    /// Base of the class Dynamic.Dynamic that ScriptRunner compiles from a script.
    /// </summary>
    public abstract class ScriptBase
    {
    }
}
