using System.Windows.Media;
using System.Xml.Serialization;

namespace TelriRa.AutomationPortal.Api.Data
{
    /// <summary>
    ///     Represents an attachment belonging to a device.
    /// </summary>
    public class Attachment
    {
        private string attachmentLink;

        /// <summary>
        ///     Holds the full path to the (shortcut) file.
        /// </summary>
        public string AttachmentLink
        {
            get { return attachmentLink; }
            set { attachmentLink = value; }
        }


        /// <summary>
        /// This is set separately from AttachmentLink; this class never derives one from the other,
        /// so the two can disagree.
        /// </summary>
        private string fileName;

        /// <summary>
        ///     The name of the (linked) attachment file.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }


        /// <summary>
        /// The property is marked XmlIgnore, so the icon is not serialized; after loading from XML
        /// it stays null until something sets it again.
        /// </summary>
        private ImageSource icon;

        /// <summary>
        ///     Holds the icon representing the file i.e. the icon associated with the file type.
        /// </summary>
        [XmlIgnore]
        public ImageSource AssociatedIcon
        {
            get { return icon; }
            set { icon = value; }
        }
    }
}
