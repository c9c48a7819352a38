// Stand-in for the portal's VNC remote desktop control (TelriRa.AutomationPortal.RemoteControl.Vnc.RemoteDesktopWpf):
// plain, it has no RFB client; it keeps the host, port and password source it is given and only shows where it would connect.
using System;
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.RemoteControl.Vnc
{
    public class RemoteDesktopWpf : UserControl
    {
        private bool connect;

        public string HostIpAddress { get; set; }

        public int VncPort { get; set; } = 5900;

        /// <summary>Asks the user for the server's password when the server wants one.</summary>
        public Func<string> GetPassword { get; set; }

        public bool Connect
        {
            get { return connect; }
            set
            {
                connect = value;
                Content = value ? new TextBlock { Text = "VNC " + HostIpAddress + ":" + VncPort } : null;
            }
        }
    }
}
