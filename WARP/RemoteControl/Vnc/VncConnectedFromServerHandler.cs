/*
 * Declares a handler taking a sender and a bool named authentication; the suppression covers the
 * spelling rule for Vnc.
 */
using JetBrains.Annotations;
using System.Diagnostics.CodeAnalysis;

namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Vnc")]
    public delegate void VncConnectedFromServerHandler(object sender, bool authentication);
}
