#region Using Directives

using TelriRa.AutomationPortal.Api.Data;
using Portal.Api.Contract;
using System.Xml.Serialization;

#endregion

namespace TelriRa.AutomationPortal.Api.AutomationSolution
{
    /// <summary>
    /// AbsoluteUri carries XmlIgnore, so after loading it stays null until set; only RelativeUri,
    /// Shared and ObjectInfo are written to XML.
    /// </summary>
    public class SolutionFile : IHaveBuildTaskFile
    {
        #region Public

        /// <summary>
        /// Uri to the file relative to the solution part definition file.
        /// </summary>
        public string RelativeUri { get; set; }

        /// <summary>
        /// Uri to the file expressed as a fully qualified uri.
        /// </summary>
        [XmlIgnore]
        public string AbsoluteUri { get; set; }

        /// <summary>
        /// Indicates whether the file is shared and should be copied to
        /// the shared files directory. If it not shared it will instead be copied to the
        /// files generated for the device.
        /// </summary>
        [XmlAttribute]
        public bool Shared { get; set; }

        /// <summary>
        /// The file type as expressed in the Solution Definition Xml file.
        /// </summary>
        public ObjectInfo ObjectInfo { get; set; }

        #endregion
    }
}
