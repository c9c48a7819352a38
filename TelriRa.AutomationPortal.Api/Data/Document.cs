/*
 * Describes one document, either a local file or an online entry found by SpID. The computed
 * properties choose the link and the display text depending on whether FilePath is set.
 */
using TelriRa.AutomationPortal.Api.ComponentModel;

namespace TelriRa.AutomationPortal.Api.Data
{
    public class Document
    {
        public const string HelpOnlineFormatString = "http://www.vendor.example/en/support/Help___online?docId={0}";
        public string DocType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Date { get; set; }
        public string SpID { get; set; }
        public string FilePath { get; set; }
        
        public bool IsLocalDocument => !string.IsNullOrEmpty(FilePath);

        /// <summary>
        /// A non-empty FilePath wins; otherwise the link is built from SpID, and a null SpID gives
        /// an empty query value.
        /// </summary>
        public string Url => IsLocalDocument ? FilePath : string.Format("http://www.vendor.example/Support/Tech_Info/Browse_docs.aspx?spid={0}", SpID);

        /// <summary>
        /// Online entries add the date, e.g. Name "Guide" with Date "D" gives "Guide (D)".
        /// </summary>
        public string DisplayName => !string.IsNullOrEmpty(FilePath)
            ? Name : string.Format("{0} ({1})", Name, Date);
    }
}
