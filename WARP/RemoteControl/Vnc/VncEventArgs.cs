using System;

namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    /// <summary>
    /// Tells that the remote desktop was updated (see <see cref="VncUpdateHandler"/>).
    /// </summary>
    public class VncEventArgs : EventArgs
    {
    }
}
