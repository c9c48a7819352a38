namespace Valvilio.AdminCenter.Client.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Role create model
    /// </summary>
    public partial class RoleCreateDto
    {
        /// <summary>
        /// Initializes a new instance of the RoleCreateDto class.
        /// </summary>
        public RoleCreateDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the RoleCreateDto class.
        /// </summary>
        public RoleCreateDto(bool isSystemRole, string name = null, string color = null, IList<int?> permissions = null)
        {
            Name = name;
            // Color is a free string; no format is checked, and Validate is empty.
            Color = color;
            // IsSystemRole is the only required argument. As a bool it always holds a value, and
            // it stays false if the JSON omits it.
            IsSystemRole = isSystemRole;
            // Permissions holds nullable ints, so null entries and duplicates are both
            // representable; nothing here removes them.
            Permissions = permissions;
        }

        /// <summary>
        /// Role name
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Role color
        /// </summary>
        [JsonProperty(PropertyName = "color")]
        public string Color { get; set; }

        /// <summary>
        /// Is this a system locked role.
        /// </summary>
        [JsonProperty(PropertyName = "isSystemRole")]
        public bool IsSystemRole { get; set; }

        /// <summary>
        /// Role permissions
        /// </summary>
        [JsonProperty(PropertyName = "permissions")]
        public IList<int?> Permissions { get; set; }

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
