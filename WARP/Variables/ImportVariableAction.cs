/*
 * Lists the choices for an imported variable: rename, overwrite, skip or cancel.
 */
namespace TelriRa.AutomationPortal.Variables
{
    internal enum ImportVariableAction
    {
        Rename,
        Overwrite,
        Skip,
        Cancel,
    }
}
