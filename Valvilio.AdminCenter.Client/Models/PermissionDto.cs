namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Permission dto
    /// </summary>
    public partial class PermissionDto
    {
        /// <summary>
        /// Initializes a new instance of the PermissionDto class.
        /// </summary>
        public PermissionDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the PermissionDto class.
        /// </summary>
        /// <param name="id">identity</param>
        public PermissionDto(int id, string action = null, string entityType = null)
        {
            // Id is an int, not a Guid like the other entity ids, and is a required argument;
            // Action and EntityType may be null.
            Id = id;
            // Action and EntityType are free strings; nothing here restricts them to known values
            // or checks their case.
            Action = action;
            EntityType = entityType;
        }

        /// <summary>
        /// identity
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        /// <summary>
        /// action
        /// </summary>
        [JsonProperty(PropertyName = "action")]
        public string Action { get; set; }

        /// <summary>
        /// entity type
        /// </summary>
        [JsonProperty(PropertyName = "entityType")]
        public string EntityType { get; set; }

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
