namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Device Group data object.
    /// </summary>
    public partial class DeviceGroupDto
    {
        /// <summary>
        /// Initializes a new instance of the DeviceGroupDto class.
        /// </summary>
        public DeviceGroupDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceGroupDto class.
        /// </summary>
        /// <param name="id">device group identity </param>
        public DeviceGroupDto(Guid id, bool isDefault, string name = null, string description = null, string location = null, IList<Guid?> childDeviceGroups = null, IList<Guid?> childDevices = null, Guid? parentOrganization = default(Guid?), Guid? parentDeviceGroup = default(Guid?))
        {
            // Id and IsDefault are value types and required constructor arguments; every other
            // field may be null.
            Id = id;
            // A bool that is absent from the JSON stays false, so a missing isDefault reads as not
            // the default group.
            IsDefault = isDefault;
            Name = name;
            Description = description;
            Location = location;
            // Both child lists hold nullable Guids, so a null entry is representable; code
            // iterating them should allow for it.
            ChildDeviceGroups = childDeviceGroups;
            ChildDevices = childDevices;
            // Either parent may be null, and nothing here requires exactly one of them, unlike
            // DeviceDto, whose ParentDeviceGroup is a required Guid.
            ParentOrganization = parentOrganization;
            ParentDeviceGroup = parentDeviceGroup;
        }

        /// <summary>
        /// device group identity
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// true if it is the default group which cannot be deleted
        /// </summary>
        [JsonProperty(PropertyName = "isDefault")]
        public bool IsDefault { get; set; }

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

        /// <summary>
        /// Contained device group id list
        /// </summary>
        [JsonProperty(PropertyName = "childDeviceGroups")]
        public IList<Guid?> ChildDeviceGroups { get; set; }

        /// <summary>
        /// Contained device id list
        /// </summary>
        [JsonProperty(PropertyName = "childDevices")]
        public IList<Guid?> ChildDevices { get; set; }

        /// <summary>
        /// organization Id of which contains it
        /// </summary>
        [JsonProperty(PropertyName = "parentOrganization")]
        public Guid? ParentOrganization { get; set; }

        /// <summary>
        /// device group Id of which contains it
        /// </summary>
        [JsonProperty(PropertyName = "parentDeviceGroup")]
        public Guid? ParentDeviceGroup { get; set; }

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
