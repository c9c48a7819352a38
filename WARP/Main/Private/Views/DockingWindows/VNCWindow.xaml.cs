/*
 * MEF-exported docking window around a remote desktop control that shares the control's data
 * context. Host address, port and the connection flag are passed straight through to that control,
 * and disposing the window clears the connection flag.
 */
#region Using

using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using TelriRa.AutomationPortal.RemoteControl.Vnc;


#endregion

namespace TelriRa.AutomationPortal.Main.Private.Views.DockingWindows
{
    [Export]
    internal partial class VncWindow : IDisposable
    {
        public VncWindow()
        {
            InitializeComponent();
            this.DataContext = m_RemoteDesktopWpf.DataContext;
        }


        public string HostIpAddress
        {
            get { return m_RemoteDesktopWpf.HostIpAddress; }
            set { m_RemoteDesktopWpf.HostIpAddress = value; }
        }

        public int VncPortNr
        {
            get { return m_RemoteDesktopWpf.VncPort; }
            set { m_RemoteDesktopWpf.VncPort = value; }
        }

        public bool Connect
        {
            get { return m_RemoteDesktopWpf.Connect; }
            set { m_RemoteDesktopWpf.Connect = value; }
        }

        public void Dispose()
        {
            // This check skips the setter when already disconnected, so disposing twice or without
            // any connection leaves the control untouched.
            if (!Connect)
            {
                return;
            }

            Connect = false;
        }
    }
}
