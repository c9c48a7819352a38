using System.Xml.Serialization;

namespace TelriRa.AutomationPortal.Api.Devices.ExternalResources
{
    /// <summary>
    ///     Contains information for an associated external resource
    /// </summary>
    [System.Serializable]
    public class ExternalResource : IExternalResource
    {
        /// <summary>
        ///     The name of the resource
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        ///     The URI of the external resource
        /// </summary>
        [XmlIgnore]
        public string AbsoluteUri { get; set; }

        /// <summary>
        ///     The relative URI of the external resource
        /// </summary>
        public string RelativeUri { get; set; }

        /// <summary>
        ///     The extra arguments passed to the "DocumentManager.Open()" function
        /// </summary>
        public string Arguments { get; set; }

        /// <summary>
        ///     The context menu associated to this device
        /// </summary>
        public int ContextMenuId { get; set; }
    }
}
