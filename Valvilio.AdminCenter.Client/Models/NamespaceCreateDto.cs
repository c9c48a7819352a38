namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// namespace which is just used for create command
    /// </summary>
    public partial class NamespaceCreateDto
    {
        /// <summary>
        /// Initializes a new instance of the NamespaceCreateDto class.
        /// </summary>
        public NamespaceCreateDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NamespaceCreateDto class.
        /// </summary>
        public NamespaceCreateDto(Guid organization, string name = null)
        {
            Name = name;
            // Organization is a value-type Guid and a required constructor argument, so it always
            // holds a value, unlike Name, which may be null. Validate is empty, so neither is
            // checked.
            Organization = organization;
        }

        /// <summary>
        /// name of namespace
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// organization
        /// </summary>
        [JsonProperty(PropertyName = "organization")]
        public Guid Organization { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
        }
    }
}
