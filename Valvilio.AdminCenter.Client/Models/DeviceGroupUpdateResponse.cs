namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// response for update a device group
    /// </summary>
    public partial class DeviceGroupUpdateResponse
    {
        /// <summary>
        /// Initializes a new instance of the DeviceGroupUpdateResponse class.
        /// </summary>
        public DeviceGroupUpdateResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceGroupUpdateResponse class.
        /// </summary>
        public DeviceGroupUpdateResponse(DeviceGroupDto deviceGroup = null)
        {
            // Stored as given; null yields an empty response.
            DeviceGroup = deviceGroup;
        }

        /// <summary>
        /// updated device group
        /// </summary>
        [JsonProperty(PropertyName = "deviceGroup")]
        public DeviceGroupDto DeviceGroup { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A null DeviceGroup passes, and a present one goes to DeviceGroupDto.Validate, which
            // is empty, so success here does not show that the group is complete.
            if (DeviceGroup != null)
            {
                DeviceGroup.Validate();
            }
        }
    }
}
