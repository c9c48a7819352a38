/*
 * Declares the handler for a canceled connection, taking ConnectedCanceledEventArgs; it stays
 * public because its event must be public.
 */
using TelriRa.AutomationPortal.Api.Attributes;

namespace TelriRa.AutomationPortal.Workspace.Private.Controls.Events
{
    [PublicRequired("This delegate is public since the event using it must be public, behaviors does not work otherwise.")]
    public delegate void ConnectedCanceledEventHandler(object sender, ConnectedCanceledEventArgs e);
}
