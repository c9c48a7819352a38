namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// path object to update namespace
    /// </summary>
    public partial class NamespaceUpdateDto
    {
        /// <summary>
        /// Initializes a new instance of the NamespaceUpdateDto class.
        /// </summary>
        public NamespaceUpdateDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NamespaceUpdateDto class.
        /// </summary>
        public NamespaceUpdateDto(string name = null)
        {
            // Name is the only field an update can carry, so the organization of a namespace
            // cannot be changed through this model.
            Name = name;
        }

        /// <summary>
        /// name of namespace
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

    }
}
