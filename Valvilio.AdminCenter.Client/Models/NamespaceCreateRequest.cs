namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// request for create a new namespace
    /// </summary>
    public partial class NamespaceCreateRequest
    {
        /// <summary>
        /// Initializes a new instance of the NamespaceCreateRequest class.
        /// </summary>
        public NamespaceCreateRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NamespaceCreateRequest class.
        /// </summary>
        public NamespaceCreateRequest(NamespaceCreateDto namespaceProperty = null)
        {
            // The JSON key is "namespace", which is a reserved word in C#. The JsonProperty
            // attribute maps it onto NamespaceProperty, so renaming the property does not change
            // the wire format.
            NamespaceProperty = namespaceProperty;
        }

        /// <summary>
        /// namespace object which should be created
        /// </summary>
        [JsonProperty(PropertyName = "namespace")]
        public NamespaceCreateDto NamespaceProperty { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A null namespace passes; NamespaceCreateDto.Validate is empty.
            if (NamespaceProperty != null)
            {
                NamespaceProperty.Validate();
            }
        }
    }
}
