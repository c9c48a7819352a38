namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Part of device group class with fields which could be updated.
    /// </summary>
    public partial class DeviceGroupUpdateDto
    {
        /// <summary>
        /// Initializes a new instance of the DeviceGroupUpdateDto class.
        /// </summary>
        public DeviceGroupUpdateDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceGroupUpdateDto class.
        /// </summary>
        public DeviceGroupUpdateDto(string name = null, string description = null, string location = null)
        {
            // Only name, description and location can be sent in an update. Parents, children and
            // isDefault have no field here, so this model cannot move or re-parent a group.
            Name = name;
            Description = description;
            Location = location;
        }

        /// <summary>
        /// Name of the device group
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Description of this device group
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Device group location
        /// </summary>
        [JsonProperty(PropertyName = "location")]
        public string Location { get; set; }
    }
}
