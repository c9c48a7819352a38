namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// partial device class which is used for update action
    /// </summary>
    public partial class DeviceUpdateDto
    {
        /// <summary>
        /// Initializes a new instance of the DeviceUpdateDto class.
        /// </summary>
        public DeviceUpdateDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceUpdateDto class.
        /// </summary>
        public DeviceUpdateDto(Guid parentDeviceGroup, string name = null, string description = null)
        {
            // Only name, description and parent group can be updated through this model.
            Name = name;
            Description = description;
            // ParentDeviceGroup is a non-nullable Guid and a required constructor argument, so
            // this model has no way to say "keep the current parent"; every instance holds a
            // parent value.
            ParentDeviceGroup = parentDeviceGroup;
        }

        /// <summary>
        /// device name
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// description
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// the device belongs to this device group
        /// </summary>
        [JsonProperty(PropertyName = "parentDeviceGroup")]
        public Guid ParentDeviceGroup { get; set; }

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
