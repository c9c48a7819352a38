namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// response object for create a new device
    /// </summary>
    public partial class DeviceCreateResponse
    {
        /// <summary>
        /// Initializes a new instance of the DeviceCreateResponse class.
        /// </summary>
        public DeviceCreateResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceCreateResponse class.
        /// </summary>
        public DeviceCreateResponse(DeviceDto device = null)
        {
            // Null leaves the response empty, which Validate accepts.
            Device = device;
        }

        /// <summary>
        /// created device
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
            // A response with no device validates without error. Only a present device is checked,
            // and DeviceDto.Validate has an empty body, so a plain DeviceDto throws nothing here.
            if (Device != null)
            {
                Device.Validate();
            }
        }
    }
}
