namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// response object for create a new device group
    /// </summary>
    public partial class DeviceGroupCreateResponse
    {
        /// <summary>
        /// Initializes a new instance of the DeviceGroupCreateResponse class.
        /// </summary>
        public DeviceGroupCreateResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceGroupCreateResponse class.
        /// </summary>
        public DeviceGroupCreateResponse(DeviceGroupDto deviceGroup = null)
        {
            // Null is accepted and the reference is kept as is.
            DeviceGroup = deviceGroup;
        }

        /// <summary>
        /// created device group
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
            // A null DeviceGroup passes. Otherwise this defers to DeviceGroupDto.Validate, whose
            // body is empty, so for that type no exception comes from here.
            if (DeviceGroup != null)
            {
                DeviceGroup.Validate();
            }
        }
    }
}
