using System.Collections.ObjectModel;

namespace TelriRa.AutomationPortal.Api.Issues
{
    /// <summary>
    /// Gathers the issues of the project: those added directly and those of every registered <see cref="IHaveIssues"/>.
    /// </summary>
    public interface IIssueService
    {
        ObservableCollection<IssueContext> Issues { get; }

        /// <summary>
        /// Adds this object's Issues to the ones the service gathers.
        /// </summary>
        void Register(IHaveIssues issueObject);
    }
}
