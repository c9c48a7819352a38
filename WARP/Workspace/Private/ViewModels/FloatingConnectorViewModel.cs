/*
 * Wraps a FloatingConnector model for the view and exposes its Position. A Cinch PropertyObserver
 * watches the model and re-raises each Position change as this view model's own Position change.
 */
using System.Windows;
using TelriRa.AutomationPortal.Workspace.Private.Models;
using TelriRa.CommonSystemServices.Assertion;

namespace TelriRa.AutomationPortal.Workspace.Private.ViewModels
{
    internal class FloatingConnectorViewModel : ConnectorViewModel
    {
        private readonly FloatingConnector floatingConnector;
        private readonly Cinch.PropertyObserver<FloatingConnector> propertyObserver;

        public FloatingConnectorViewModel(FloatingConnector floatingConnector)
            : base(floatingConnector)
        {
            Assert.IsNotNull(floatingConnector, nameof(floatingConnector));

            this.floatingConnector = floatingConnector;

            propertyObserver = new Cinch.PropertyObserver<FloatingConnector>(floatingConnector);
            // Position has no setter here, so this handler is what tells bindings to read the
            // value again when the model moves.
            propertyObserver.RegisterHandler(o => o.Position, o => FirePropertyChanged(nameof(Position)));
        }

        public Point Position
        {
            get { return floatingConnector.Position; }
        }
    }
}
