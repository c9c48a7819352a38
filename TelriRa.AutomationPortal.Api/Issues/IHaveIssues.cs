/*
 * Exposes an observable collection of issues, and defines IssueType with kinds numbered from None
 * = 0 to Critical = 6.
 */
using System.Collections.ObjectModel;

namespace TelriRa.AutomationPortal.Api.Issues
{
    public interface IHaveIssues
    {
        ObservableCollection<IssueContext> Issues { get; }
    }

    public enum IssueType
    {
        None,
        Information,
        Warning,
        WarningWithoutAutoResolve,
        AddPowerWarning,
        Error,
        Critical
    }
}
