using System;
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.IxDeviceTypePlugin.Api.WebServer
{
    /// <summary>
    /// Settings for web server
    /// </summary>
    [Serializable]
    public class WebServerSettings : NotifyPropertyChanged
    {
        #region Members
        private bool m_Enable;
        private int m_Port;
        private bool m_EnableFormsAuthentication;
        private string m_Username;
        private string m_Password;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="WebServerSettings"/> class.
        /// </summary>
        public WebServerSettings()
        {
            // This goes through the setter, so a change notification fires while constructing.
            // Enable and EnableFormsAuthentication start false, and Username and Password start
            // null.
            Port = 80;
        }

        /// <summary>
        /// Gets or sets value that server enabled.
        /// </summary>
        public bool Enable
        {
            get { return m_Enable; }
            set
            {
                // The field is stored before notifying, so handlers that read the property get the
                // new value.
                m_Enable = value;
                FirePropertyChanged("Enable");
            }
        }

        /// <summary>
        /// Gets or sets the web server port, default 80.
        /// </summary>
        public int Port
        {
            get { return m_Port; }
            set
            {
                // Port is signed and stored without a check. Callers must keep it within the TCP
                // range of 0 to 65535, and negative values are accepted here.
                m_Port = value;
                FirePropertyChanged("Port");
            }
        }

        /// <summary>
        /// Gets or sets if forms authentication should be used.
        /// </summary>
        public bool EnableFormsAuthentication
        {
            get { return m_EnableFormsAuthentication; }
            set
            {
                m_EnableFormsAuthentication = value;
                FirePropertyChanged("EnableFormsAuthentication");
            }
        }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        public string Username
        {
            get { return m_Username; }
            set
            {
                m_Username = value;
                FirePropertyChanged("Username");
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password
        {
            get { return m_Password; }
            set
            {
                m_Password = value;
                FirePropertyChanged("Password");
            }
        }
    }
}
