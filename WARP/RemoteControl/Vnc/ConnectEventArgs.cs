using System;

namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    /// <summary>
    /// Tells that a VNC connection was made (see <see cref="ConnectCompleteHandler"/>).
    /// </summary>
    public class ConnectEventArgs : EventArgs
    {
    }
}
