namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Device data object.
    /// </summary>
    public partial class DeviceDto
    {
        /// <summary>
        /// Initializes a new instance of the DeviceDto class.
        /// </summary>
        public DeviceDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceDto class.
        /// </summary>
        /// <param name="id">device identity </param>
        public DeviceDto(Guid id, Guid parentDeviceGroup, Guid closestOrganization, string name = null, string thingId = null, string description = null, string licenseBindingId = null, string licenseTokenId = null, string orgHashOfAttachedLicenseToken = null)
        {
            // Id, ParentDeviceGroup and ClosestOrganization are value-type Guids and required
            // constructor arguments. They can never be null, so an unset one holds default(Guid)
            // instead of being absent.
            Id = id;
            Name = name;
            // The 128-character limit on ThingId is not checked anywhere in this class, since
            // Validate is empty.
            ThingId = thingId;
            Description = description;
            // LicenseBindingId, LicenseTokenId and OrgHashOfAttachedLicenseToken are plain
            // strings; nothing in this class checks that they agree with one another.
            LicenseBindingId = licenseBindingId;
            LicenseTokenId = licenseTokenId;
            OrgHashOfAttachedLicenseToken = orgHashOfAttachedLicenseToken;
            // A device has exactly one parent group here, unlike a device group, whose parent
            // links are nullable.
            ParentDeviceGroup = parentDeviceGroup;
            // Required in the constructor, although the value is derived from the group and
            // organization lineage described on the property.
            ClosestOrganization = closestOrganization;
        }

        /// <summary>
        /// device identity
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// device name
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Device id in AWS IoT. Limited to 128 character
        /// </summary>
        [JsonProperty(PropertyName = "thingId")]
        public string ThingId { get; set; }

        /// <summary>
        /// description
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// JWT value
        /// </summary>
        [JsonProperty(PropertyName = "licenseBindingId")]
        public string LicenseBindingId { get; set; }

        /// <summary>
        /// jti value of JWT
        /// </summary>
        [JsonProperty(PropertyName = "licenseTokenId")]
        public string LicenseTokenId { get; set; }

        /// <summary>
        /// fingerprint of organization@ATTACHED_LICENSE_TOKEN
        /// </summary>
        [JsonProperty(PropertyName = "orgHashOfAttachedLicenseToken")]
        public string OrgHashOfAttachedLicenseToken { get; set; }

        /// <summary>
        /// the device belongs to this device group
        /// </summary>
        [JsonProperty(PropertyName = "parentDeviceGroup")]
        public Guid ParentDeviceGroup { get; set; }

        /// <summary>
        /// device group belongs to an organization. Its own organization might not be the closest one in the loineage. So this property need to be calclualted every time there is an update on device group or organization.
        /// And need to be updated on each child devices/device group and all their sub organizations/device groups
        /// </summary>
        [JsonProperty(PropertyName = "closestOrganization")]
        public Guid ClosestOrganization { get; set; }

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
