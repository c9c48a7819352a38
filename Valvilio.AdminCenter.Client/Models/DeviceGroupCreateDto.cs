namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// create param for device group
    /// </summary>
    public partial class DeviceGroupCreateDto
    {
        /// <summary>
        /// Initializes a new instance of the DeviceGroupCreateDto class.
        /// </summary>
        public DeviceGroupCreateDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceGroupCreateDto class.
        /// </summary>
        public DeviceGroupCreateDto(string name = null, string description = null, string location = null, Guid? parentOrganization = default(Guid?), Guid? parentDeviceGroup = default(Guid?))
        {
            // Every constructor argument has a default, so calling this with no arguments gives
            // the same all-null object as the parameterless constructor.
            Name = name;
            Description = description;
            Location = location;
            // Both parent ids are optional. This class has no Validate method, so nothing here
            // requires one of them or forbids setting both.
            ParentOrganization = parentOrganization;
            ParentDeviceGroup = parentDeviceGroup;
        }

        /// <summary>
        /// name of group
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// description of group
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// location of group
        /// </summary>
        [JsonProperty(PropertyName = "location")]
        public string Location { get; set; }

        /// <summary>
        /// id of parent organization (optional)
        /// </summary>
        [JsonProperty(PropertyName = "parentOrganization")]
        public Guid? ParentOrganization { get; set; }

        /// <summary>
        /// id of parent device group (optional)
        /// </summary>
        [JsonProperty(PropertyName = "parentDeviceGroup")]
        public Guid? ParentDeviceGroup { get; set; }
    }
}
