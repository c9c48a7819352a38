namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Device Group wrapper
    /// </summary>
    public partial class DeviceGroupGetResponse
    {
        /// <summary>
        /// Initializes a new instance of the DeviceGroupGetResponse class.
        /// </summary>
        public DeviceGroupGetResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceGroupGetResponse class.
        /// </summary>
        public DeviceGroupGetResponse(DeviceGroupDto deviceGroup = null)
        {
            // Null is allowed; the reference is stored, not copied.
            DeviceGroup = deviceGroup;
        }

        /// <summary>
        /// Device Group object.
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
            // A response without a group validates cleanly, so a successful Validate does not mean
            // a group was returned.
            if (DeviceGroup != null)
            {
                DeviceGroup.Validate();
            }
        }
    }
}
