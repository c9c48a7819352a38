namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    /// <summary>
    /// Marks a build task of a solution definition (see <see cref="BuildTaskDescription"/>).
    /// </summary>
    public interface IBuildTaskDescription
    {
    }
}
