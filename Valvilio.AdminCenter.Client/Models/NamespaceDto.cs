namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// namespace dto
    /// </summary>
    public partial class NamespaceDto
    {
        /// <summary>
        /// Initializes a new instance of the NamespaceDto class.
        /// </summary>
        public NamespaceDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the NamespaceDto class.
        /// </summary>
        /// <param name="id">id of namespace</param>
        /// <param name="organization">id of organization</param>
        public NamespaceDto(Guid id, Guid organization, DateTimeOffset created, DateTimeOffset updated, string name = null)
        {
            // Id and Organization are required Guid arguments; only Name is optional and may be
            // null.
            Id = id;
            Name = name;
            Organization = organization;
            // Created and Updated are non-nullable DateTimeOffset values. If the JSON omits them
            // they stay at default(DateTimeOffset) rather than null, so absence cannot be told
            // apart from the default.
            Created = created;
            // DateTimeOffset comparisons use the UTC instant, so timestamps with different offsets
            // still order correctly.
            Updated = updated;
        }

        /// <summary>
        /// id of namespace
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// name of namespace
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// id of organization
        /// </summary>
        [JsonProperty(PropertyName = "organization")]
        public Guid Organization { get; set; }

        /// <summary>
        /// created metadata
        /// </summary>
        [JsonProperty(PropertyName = "created")]
        public DateTimeOffset Created { get; set; }

        /// <summary>
        /// updated metadata
        /// </summary>
        [JsonProperty(PropertyName = "updated")]
        public DateTimeOffset Updated { get; set; }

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
