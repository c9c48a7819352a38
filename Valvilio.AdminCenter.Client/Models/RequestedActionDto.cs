namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Requested action to perform.
    /// </summary>
    public partial class RequestedActionDto
    {
        /// <summary>
        /// Initializes a new instance of the RequestedActionDto class.
        /// </summary>
        public RequestedActionDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RequestedActionDto class.
        /// </summary>
        public RequestedActionDto(string entityType = null, string action = null)
        {
            // Both fields are optional and unchecked strings. The same entityType/action pair also
            // appears on PermissionDto, where both are free text as well.
            EntityType = entityType;
            Action = action;
        }

        /// <summary>
        /// Entity type.
        /// </summary>
        [JsonProperty(PropertyName = "entityType")]
        public string EntityType { get; set; }

        /// <summary>
        /// Action to perorm.
        /// </summary>
        [JsonProperty(PropertyName = "action")]
        public string Action { get; set; }

    }
}
