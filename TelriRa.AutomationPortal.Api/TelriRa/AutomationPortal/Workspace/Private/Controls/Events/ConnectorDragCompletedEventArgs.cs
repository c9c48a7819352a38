/*
 * Event data for DragCompleted, raised with the connector where the drag ended as both routed
 * source and TargetConnector.
 */
using System.Windows;
using TelriRa.AutomationPortal.Api.Attributes;
using TelriRa.Common.Assertion;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls.Events
{
    [PublicRequired("This class is public since the events sending it must be public, behaviors does not work otherwise.")]
    public sealed class ConnectorDragCompletedEventArgs : RoutedEventArgs
    {
        private readonly Connector m_TargetConnector;

        public ConnectorDragCompletedEventArgs(RoutedEvent routedEvent, Connector targetConnector)
            : base(routedEvent, targetConnector)
        {
            // Checked after the base constructor runs; a null connector throws
            // ArgumentNullException.
            Assert.IsNotNull(targetConnector);

            m_TargetConnector = targetConnector;
        }

        #region Properties

        public Connector TargetConnector
        {
            get { return m_TargetConnector; }
        }

        #endregion // Properties
    }
}
