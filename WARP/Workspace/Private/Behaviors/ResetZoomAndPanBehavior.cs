using TelriRa.AutomationPortal.Project;
using TelriRa.AutomationPortal.Workspace.Private.Controls;
using TelriRa.CommonSystemServices.Assertion;
using System.ComponentModel.Composition;
using System.Windows.Interactivity;

namespace TelriRa.AutomationPortal.Workspace.Private.Behaviors
{
    /// <summary>
    /// Reset zoom and pan behavior.
    /// </summary>
    internal class ResetZoomAndPanBehavior : Behavior<WorkSpaceDesignerPanAndZoom>, Common.Project.IProjectAware
    {
        /// <summary>
        /// Filled by MEF composition; OnAttached asserts that it is set.
        /// </summary>
        [Import] private IProjectAwareService projectAware;

        /// <summary>
        /// This function will be executed when a new project of a compatible profile has been opened.
        /// </summary>
        public void ProjectOpened() => AssociatedObject.Reset();

        /// <summary>
        /// This function will be executed when a project is closing.
        /// </summary>
        public void ProjectClosing() { }

        /// <summary>
        /// Nothing to do on close, because the view is reset when the next project opens.
        /// </summary>
        public void ProjectClosed() { }

        /// <summary>
        /// Overriden to perform specific logic when behavior is attached.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // The behavior must be composed before it is attached, otherwise the import is still
            // null here.
            Assert.IsNotNull(projectAware, nameof(projectAware));

            // Register. 

            projectAware.Register(this);
        }

        /// <summary>
        /// Overriden to perform detach logic.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            // Pairs with the registration in OnAttached, so a detached control gets no more reset
            // callbacks.
            projectAware.Unregister(this);
        }
    }
}
