/*
 * Declares the update handler taking VncEventArgs; the two suppressions cover the spelling rule
 * for Vnc and the rule asking for generic EventHandler instances.
 */
using JetBrains.Annotations;
using System.Diagnostics.CodeAnalysis;

namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vnc")]
    [SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances")]
    public delegate void VncUpdateHandler(object sender, VncEventArgs e);
}
