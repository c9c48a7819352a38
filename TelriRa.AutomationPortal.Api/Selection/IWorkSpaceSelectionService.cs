namespace TelriRa.AutomationPortal.Api.Selection
{
    /// <summary>
    /// The selection of the workspace region.
    /// </summary>
    public interface IWorkSpaceSelectionService : IRegionalSelectionService
    {
    }
}
