namespace TelriRa.Common.Project
{
    /// <summary>
    /// A basic interface for project state notifications.
    /// </summary>
    public interface IProjectAware
    {
        /// <summary>
        /// Called after the project was opened.
        /// </summary>
        void ProjectOpened();

        /// <summary>
        /// Called before the project closes.
        /// </summary>
        void ProjectClosing();

        /// <summary>
        /// Called after the project was closed.
        /// </summary>
        void ProjectClosed();
    }
}
