using System;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.IxDeviceTypePlugin.Api.Vnc
{
    /// <summary>
    /// Settings for VNC server.
    /// </summary>
    [Serializable]
    public class VncSettings : NotifyPropertyChanged
    {
        #region Members
        private bool m_Enable;
        private uint m_ViewerTcpPort;
        private uint m_BrowserTcpPort;
        /// <summary>
        /// Both passwords stay null and Enable stays false until set. The constructor gives
        /// defaults only for the two ports.
        /// </summary>
        private string m_ViewOnlyPassword;
        private string m_FullAccessPassword;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="VncSettings"/> class.
        /// </summary>
        public VncSettings()
        {
            // Defaults go through the setters, so change notifications are raised during
            // construction, before any listener can subscribe.
            ViewerTcpPort = 5900;
            BrowserTcpPort = 5800;
        }

        /// <summary>
        /// Gets or sets a value that server is enabled.
        /// </summary>
        public bool Enable
        {
            get { return m_Enable;  }
            set
            {
                // The field is stored before notifying, so handlers that read the property see the
                // new value.
                m_Enable = value;
                FirePropertyChanged("Enable");
            }
        }

        /// <summary>
        /// Gets or sets the viewer TCP port.
        /// </summary>
        public uint ViewerTcpPort
        {
            get { return m_ViewerTcpPort; }
            set
            {
                // Any uint is stored without a range check. Callers must keep both ports within
                // the TCP range of 0 to 65535.
                m_ViewerTcpPort = value;
                FirePropertyChanged("ViewerTcpPort");
            }
        }

        /// <summary>
        /// Gets or sets the browser TCP port.
        /// </summary>
        public uint BrowserTcpPort
        {
            get { return m_BrowserTcpPort; }
            set
            {
                m_BrowserTcpPort = value;
                FirePropertyChanged("BrowserTcpPort");
            }
        }

        /// <summary>
        /// Gets or sets the password for view only mode.
        /// </summary>
        public string ViewOnlyPassword
        {
            get { return m_ViewOnlyPassword; }
            set
            {
                m_ViewOnlyPassword = value;
                FirePropertyChanged("ViewOnlyPassword");
            }
        }

        /// <summary>
        /// Gets or sets the password for full access.
        /// </summary>
        public string FullAccessPassword
        {
            get { return m_FullAccessPassword; }
            set
            {
                m_FullAccessPassword = value;
                FirePropertyChanged("FullAccessPassword");
            }
        }
    }
}
