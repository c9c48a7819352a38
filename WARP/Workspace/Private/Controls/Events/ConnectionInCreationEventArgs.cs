using System.Windows;
using TelriRa.AutomationPortal.Api.Attributes;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls.Events
{
	/// <inheritdoc />
	/// <summary>
	/// Argument values for the event that fires when a connection is being created.
	/// </summary>
	[PublicRequired("This class is public since the events sending it must be public, behaviors does not work otherwise.")]
	public class ConnectionInCreationEventArgs : RoutedEventArgs
	{
		/// <summary>
		/// Point is a value type, so this keeps a copy. Later changes to the caller's Point never
		/// reach handlers.
		/// </summary>
		private readonly Point _position;

		/// <inheritdoc />
		/// <summary>
		/// Creates the event arguments of when a connection between two nodes is being created.
		/// </summary>
		/// <param name="routedEvent">The event.</param>
		/// <param name="source">The event dispatcher.</param>
		/// <param name="position">The position of the cursor.</param>
		public ConnectionInCreationEventArgs(RoutedEvent routedEvent, object source, Point position) : base(routedEvent, source)
		{
			// The coordinates are kept exactly as passed. The element they are relative to is
			// decided by whoever raises the event.
			_position = position;
		}

		/// <summary>
		/// The current position of the cursor when the event was dispatched
		/// </summary>
		public Point Position => _position;
	}
}
