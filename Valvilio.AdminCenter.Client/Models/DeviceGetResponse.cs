namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Device wrapper
    /// </summary>
    public partial class DeviceGetResponse
    {
        /// <summary>
        /// Initializes a new instance of the DeviceGetResponse class.
        /// </summary>
        public DeviceGetResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceGetResponse class.
        /// </summary>
        public DeviceGetResponse(DeviceDto device = null)
        {
            // Accepts null; the device reference is stored without a copy.
            Device = device;
        }

        /// <summary>
        /// Device object.
        /// </summary>
        [JsonProperty(PropertyName = "device")]
        public DeviceDto Device { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A missing device is not an error here, so callers must handle a null Device
            // themselves after this passes.
            if (Device != null)
            {
                Device.Validate();
            }
        }
    }
}
