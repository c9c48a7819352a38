/*
 * Event data for DragStarted, raised with the pressed connector as both routed source and
 * SourceConnector.
 */
using System.Windows;
using TelriRa.AutomationPortal.Api.Attributes;
using TelriRa.Common.Assertion;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls.Events
{
    [PublicRequired("This class is public since the events sending it must be public, behaviors does not work otherwise.")]
    public sealed class ConnectorDragStartedEventArgs : RoutedEventArgs
    {
        private readonly Connector m_SourceConnector;

        public ConnectorDragStartedEventArgs(RoutedEvent routedEvent, Connector sourceConnector)
            : base(routedEvent, sourceConnector)
        {
            // Checked after the base constructor runs; a null connector throws
            // ArgumentNullException.
            Assert.IsNotNull(sourceConnector);

            m_SourceConnector = sourceConnector;
        }

        #region Properties

        public Connector SourceConnector
        {
            get { return m_SourceConnector; }
        }

        #endregion // Properties
    }
}
