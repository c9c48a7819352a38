/*
 * Copies the activation state of a bound IActiveAware object into the workspace selection
 * service's IsActive flag. Setting ActiveAware moves the IsActiveChanged subscription from the old
 * object to the new one. Only the current object drives the service, and each later change in its
 * state is forwarded.
 */
using System;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.AutomationPortal.Workspace.Private.Controls;
using TelriRa.CommonSystemServices.Assertion;
using Microsoft.Practices.Prism;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Interactivity;

namespace TelriRa.AutomationPortal.Workspace.Private.Behaviors
{
    /// <summary>
    /// Synchronize the activation state in the workspace designer to the workspace selection service.
    /// </summary>
    internal class WorkSpaceSelectionServiceActivationBehavior : Behavior<WorkspaceDesigner>
    {
        [Import] private IWorkSpaceSelectionService selectionService;
        public static readonly DependencyProperty ActiveAwareProperty;

        static WorkSpaceSelectionServiceActivationBehavior()
        {
            ActiveAwareProperty = DependencyProperty.Register(nameof(ActiveAware), typeof(IActiveAware), typeof(WorkSpaceSelectionServiceActivationBehavior), new PropertyMetadata(OnActiveAwareChanged));
        }

        public IActiveAware ActiveAware
        {
            get => (IActiveAware)GetValue(ActiveAwareProperty);
            set => SetValue(ActiveAwareProperty, value);
        }

        private static void OnActiveAwareChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            WorkSpaceSelectionServiceActivationBehavior service = (WorkSpaceSelectionServiceActivationBehavior)o;

            // The imported service must be present before any object is wired up, since the event
            // handler writes to it.
            Assert.IsNotNull(service.selectionService, nameof(service.selectionService));

            IActiveAware activeAware = e.OldValue as IActiveAware;

            if (activeAware != null)
            {
                activeAware.IsActiveChanged -= service.ActiveAware_IsActiveChanged;
            }

            activeAware = e.NewValue as IActiveAware;

            if (activeAware != null)
            {
                activeAware.IsActiveChanged += service.ActiveAware_IsActiveChanged;
            }
        }

        private void ActiveAware_IsActiveChanged(object sender, EventArgs e)
        {
            // Reads IsActive from the current property value rather than from the sender; the two
            // match because the old object was unsubscribed. The value is pushed only on changes,
            // not when ActiveAware is first set.
            selectionService.IsActive = ActiveAware.IsActive;
        }
    }
}
