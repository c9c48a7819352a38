namespace TelriRa.AutomationPortal.Workspace.Private.Services
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Collections.Specialized;

    using TelriRa.AutomationPortal.Api.Issues;
    using TelriRa.AutomationPortal.Api.Project;

    /// <summary>
    /// Service used to register and dispatch issues.
    /// </summary>
    [Export(typeof(IIssueService))]
    internal class IssueService : IIssueService
    {
        /// <summary>
        /// Issues reported on the project.
        /// </summary>
        private readonly ObservableCollection<IssueContext> issues;

        /// <summary>
        /// Collection of registered issue objects.
        /// </summary>
        private readonly IList<IHaveIssues> issueObjects;

        /// <summary>
        /// Initializes a new instance of the <see cref="IssueService"/> class.
        /// </summary>
        /// <param name="projectOperationsService">The <see cref="IProjectOperationsService"/> interface.</param>
        [ImportingConstructor]
        public IssueService(IProjectOperationsService projectOperationsService)
        {
            // This subscription lasts for the service's lifetime. Closing a project clears every
            // issue and detaches from every registered object, so objects must register again for
            // the next project.
            projectOperationsService.ProjectClosed += this.OnProjectClosed;
            this.issueObjects = new List<IHaveIssues>();
            this.issues = new ObservableCollection<IssueContext>();
        }

        /// <summary>
        /// Gets the observable collection of the issues.
        /// </summary>
        public ObservableCollection<IssueContext> Issues => this.issues;

        /// <summary>
        /// Register the <paramref name="issueObject"/> to be included in the issue dispatch.
        /// </summary>
        /// <param name="issueObject">Object with issue collection.</param>
        public void Register(IHaveIssues issueObject)
        {
            this.issueObjects.Add(issueObject);
            // Only changes made after registration are mirrored. Issues already in
            // issueObject.Issues are not copied. Registering the same object twice subscribes
            // twice, so each of its later issues appears twice.
            issueObject.Issues.CollectionChanged += this.RemoveIssues;
        }

        /// <summary>
        /// Adds and removes issues when the issue collection of <paramref name="issueObject"/> has changed.
        /// </summary>
        /// <param name="issueObject">Object with issue collection.</param>
        /// <param name="e">Arguments from the collection changed event.</param>
        private void RemoveIssues(object issueObject, NotifyCollectionChangedEventArgs e)
        {
            // Move only reorders, so the merged collection stays as is. Reset is ignored because
            // its arguments carry no item lists.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newIssue in e.NewItems)
                    {
                        this.issues.Add((IssueContext)newIssue);
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var oldIssue in e.OldItems)
                    {
                        // Only the first equal instance is removed from the merged collection.
                        this.issues.Remove((IssueContext)oldIssue);
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (var oldIssue in e.OldItems)
                    {
                        this.issues.Remove((IssueContext)oldIssue);
                    }

                    foreach (var newIssue in e.NewItems)
                    {
                        this.issues.Add((IssueContext)newIssue);
                    }

                    break;
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    break;
            }
        }

        /// <summary>
        /// Removes all issues once the project is closed.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void OnProjectClosed(object sender, EventArgs e)
        {
            // Clearing raises a Reset on Issues, so bound views empty before the sources are
            // detached.
            this.issues.Clear();
            foreach (var issueObject in this.issueObjects)
            {
                issueObject.Issues.CollectionChanged -= this.RemoveIssues;
            }

            this.issueObjects.Clear();
        }
    }
}
