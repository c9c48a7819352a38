using System.Windows;
using TelriRa.AutomationPortal.Api.Attributes;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls.Events
{
	/// <inheritdoc />
	/// <summary>
	/// Argument values for the event that fires when a connection between two nodes is being created.
	/// </summary>
	[PublicRequired("This class is public since the events sending it must be public, behaviors does not work otherwise.")]
	public class ConnectionStartedEventArgs : RoutedEventArgs
	{
		/// <summary>
		/// Point is a value type, so the cursor position is copied and stays fixed for the life of
		/// these args.
		/// </summary>
		private readonly Point _position;
		/// <summary>
		/// Only the reference is kept, so handlers get the same port data object as the sender, and
		/// null passes through unchecked.
		/// </summary>
		private readonly object _connectorDataContext;

		/// <inheritdoc />
		/// <summary>
		/// Creates the event arguments of when a connection between two nodes has just been started.
		/// </summary>
		/// <param name="routedEvent">The event.</param>
		/// <param name="source">The event dispatcher.</param>
		/// <param name="position">The position of the cursor.</param>
		/// <param name="connectorDataContext">The data in the port where the cursor clicked.</param>
		public ConnectionStartedEventArgs(RoutedEvent routedEvent, object source, Point position, object connectorDataContext) : base(routedEvent, source)
		{
			// Both values are readonly, so every handler along the route sees the same start point
			// and port.
			_position = position;
			_connectorDataContext = connectorDataContext;
		}

		/// <summary>
		/// The position of the cursor when the event was dispatched.
		/// </summary>
		public Point Position => _position;

		/// <summary>
		/// The data of the port where the cursor clicked to initialize the connection.
		/// </summary>
		public object ConnectorDataContext => _connectorDataContext;
	}
}
