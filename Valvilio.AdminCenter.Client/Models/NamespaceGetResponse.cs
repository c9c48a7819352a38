namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Namespace wrapper
    /// </summary>
    public partial class NamespaceGetResponse
    {
        /// <summary>
        /// Initializes a new instance of the NamespaceGetResponse class.
        /// </summary>
        public NamespaceGetResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NamespaceGetResponse class.
        /// </summary>
        public NamespaceGetResponse(NamespaceDto namespaceProperty = null)
        {
            // Null is accepted; the JSON key is "namespace".
            NamespaceProperty = namespaceProperty;
        }

        /// <summary>
        /// Namespace object.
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
            // A missing namespace is not an error here, so check NamespaceProperty for null after
            // Validate returns.
            if (NamespaceProperty != null)
            {
                NamespaceProperty.Validate();
            }
        }
    }
}
