namespace TelriRa.AutomationPortal.SolutionEditor.ViewModels
{
    /// <summary>
    /// One page of a solution part in the solution editor (properties, files, variable types, variables); the view picks its template by type.
    /// </summary>
    internal interface ISolutionPartItemViewModel
    {
    }
}
