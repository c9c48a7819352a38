namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// request for update an existing device
    /// </summary>
    public partial class DeviceUpdateRequest
    {
        /// <summary>
        /// Initializes a new instance of the DeviceUpdateRequest class.
        /// </summary>
        public DeviceUpdateRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceUpdateRequest class.
        /// </summary>
        public DeviceUpdateRequest(DeviceUpdateDto device = null)
        {
            // Null is accepted and stored.
            Device = device;
        }

        /// <summary>
        /// device object which should be updated
        /// </summary>
        [JsonProperty(PropertyName = "device")]
        public DeviceUpdateDto Device { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A request with no device passes. A present device is passed to
            // DeviceUpdateDto.Validate, whose body is empty, so no field checks run here.
            if (Device != null)
            {
                Device.Validate();
            }
        }
    }
}
