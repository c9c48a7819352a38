namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// response object for create a new namespace
    /// </summary>
    public partial class NamespaceCreateResponse
    {
        /// <summary>
        /// Initializes a new instance of the NamespaceCreateResponse class.
        /// </summary>
        public NamespaceCreateResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NamespaceCreateResponse class.
        /// </summary>
        public NamespaceCreateResponse(NamespaceDto namespaceProperty = null)
        {
            // Stored as given; the JSON key for this property is "namespace".
            NamespaceProperty = namespaceProperty;
        }

        /// <summary>
        /// created namespace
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
            // A null namespace passes, and a present one goes to NamespaceDto.Validate, which has
            // an empty body and so throws nothing.
            if (NamespaceProperty != null)
            {
                NamespaceProperty.Validate();
            }
        }
    }
}
