/*
 * Exposes the embedded web browser's address as a string: reading formats the current source, and
 * writing parses the text into an absolute Uri, which throws on malformed input.
 */
using System.Windows.Controls;

namespace TelriRa.AutomationPortal.Browser.Views
{

    public partial class BrowserView : UserControl
    {

        public BrowserView()
        {
            InitializeComponent();
        }

        public string Uri
        {
            get { return m_WebBrowserControl.Source.ToString(); }
            set { m_WebBrowserControl.Source = new System.Uri(value);  }
        }
    }
}
