namespace Valvilio.AdminCenter.Client.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// response of get namespace list
    /// </summary>
    public partial class NamespaceGetListResponse
    {
        /// <summary>
        /// Initializes a new instance of the NamespaceGetListResponse class.
        /// </summary>
        public NamespaceGetListResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NamespaceGetListResponse class.
        /// </summary>
        public NamespaceGetListResponse(IList<NamespaceDto> namespaces = null)
        {
            // Stored without copying, and may be null or empty. There is no Validate here, so the
            // namespaces in the list are not validated through this wrapper.
            Namespaces = namespaces;
        }

        /// <summary>
        /// list of namespaces
        /// </summary>
        [JsonProperty(PropertyName = "namespaces")]
        public IList<NamespaceDto> Namespaces { get; set; }

    }
}
