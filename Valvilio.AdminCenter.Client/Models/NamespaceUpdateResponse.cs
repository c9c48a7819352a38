namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// response object for update an existing namespace
    /// </summary>
    public partial class NamespaceUpdateResponse
    {
        /// <summary>
        /// Initializes a new instance of the NamespaceUpdateResponse class.
        /// </summary>
        public NamespaceUpdateResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NamespaceUpdateResponse class.
        /// </summary>
        public NamespaceUpdateResponse(NamespaceDto namespaceProperty = null)
        {
            // Stored as given under the JSON key "namespace".
            NamespaceProperty = namespaceProperty;
        }

        /// <summary>
        /// updated namespace
        /// </summary>
        [JsonProperty(PropertyName = "namespace")]
        public NamespaceDto NamespaceProperty { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Null passes, and NamespaceDto.Validate is empty, so success here does not show that
            // a namespace came back.
            if (NamespaceProperty != null)
            {
                NamespaceProperty.Validate();
            }
        }
    }
}
