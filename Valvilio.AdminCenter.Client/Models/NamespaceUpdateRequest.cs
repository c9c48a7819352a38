namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// request for update a namespace
    /// </summary>
    public partial class NamespaceUpdateRequest
    {
        /// <summary>
        /// Initializes a new instance of the NamespaceUpdateRequest class.
        /// </summary>
        public NamespaceUpdateRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NamespaceUpdateRequest class.
        /// </summary>
        public NamespaceUpdateRequest(NamespaceUpdateDto namespaceProperty = null)
        {
            // Neither this wrapper nor NamespaceUpdateDto defines Validate, so no client-side
            // check runs. The JSON key is "namespace".
            NamespaceProperty = namespaceProperty;
        }

        /// <summary>
        /// namespace object which should be updated
        /// </summary>
        [JsonProperty(PropertyName = "namespace")]
        public NamespaceUpdateDto NamespaceProperty { get; set; }

    }
}
