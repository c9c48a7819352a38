using System.Windows;
using TelriRa.AutomationPortal.Api.Attributes;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls.Events
{
	/// <inheritdoc />
	/// <summary>
	/// Argument values for the event that fires when a connection between two nodes has been created.
	/// </summary>
	[PublicRequired("This class is public since the events sending it must be public, behaviors does not work otherwise.")]
	public class ConnectionCompletedEventArgs : RoutedEventArgs
	{
		/// <summary>
		/// Set once at construction. Handlers read it through ConnectorDataContext and cannot
		/// replace it while the event routes.
		/// </summary>
		private readonly object _connectorDataContext;

		/// <inheritdoc />
		/// <summary>
		/// Creates the event arguments of when a connection between two nodes have been established.
		/// </summary>
		/// <param name="routedEvent">The event.</param>
		/// <param name="source">The event dispatcher.</param>
		/// <param name="connectorDataContext">The data in the connected port.</param>
		public ConnectionCompletedEventArgs(RoutedEvent routedEvent, object source, object connectorDataContext) : base(routedEvent, source)
		{
			// Stored as given, including null. The port data object is shared with the sender, not
			// copied.
			_connectorDataContext = connectorDataContext;
		}

		/// <summary>
		/// The data connected to the port which completed the connection.
		/// </summary>
		public object ConnectorDataContext => _connectorDataContext;
	}
}
