namespace TelriRa.AutomationPortal.Variables
{
    internal enum ImportVariableAction
    {
        GoToExistingVariable,
        EditExistingVariable,
        OverwriteExistingVariable,
        Cancel,
    }
}
