/*
 * Declares the handler for a completed connection, taking ConnectEventArgs; the attribute
 * suppresses the rule asking for generic EventHandler instances.
 */
using JetBrains.Annotations;
using System.Diagnostics.CodeAnalysis;

namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    [SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances")]
    public delegate void ConnectCompleteHandler(object sender, ConnectEventArgs e);
}
