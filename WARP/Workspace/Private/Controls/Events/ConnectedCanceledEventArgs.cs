using System.Windows;
using TelriRa.AutomationPortal.Api.Attributes;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls.Events
{
	/// <inheritdoc />
	/// <summary>
	/// Args included in the PortTryingToBeConnected-event.
	/// </summary>
	[PublicRequired("This class is public since the events sending it must be public, behaviors does not work otherwise.")]
	public class ConnectedCanceledEventArgs : RoutedEventArgs
	{
		/// <inheritdoc />
		/// <summary>
		/// The args used when a port has been established but is being denied.
		/// </summary>
		/// <param name="routedEvent">The denied event.</param>
		/// <param name="source">The source of the event.</param>
		public ConnectedCanceledEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
		{
		}
	}
}
