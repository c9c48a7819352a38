namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    /// <summary>
    /// Marks a file of a solution part (see <see cref="SolutionFile"/>).
    /// </summary>
    public interface IHaveBuildTaskFile
    {
    }
}
