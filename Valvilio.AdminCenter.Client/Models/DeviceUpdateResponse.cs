namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// response object for update an existing device
    /// </summary>
    public partial class DeviceUpdateResponse
    {
        /// <summary>
        /// Initializes a new instance of the DeviceUpdateResponse class.
        /// </summary>
        public DeviceUpdateResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceUpdateResponse class.
        /// </summary>
        public DeviceUpdateResponse(DeviceDto device = null)
        {
            // Null is accepted; the reference is stored.
            Device = device;
        }

        /// <summary>
        /// updated deivce object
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
            // Passing Validate does not guarantee that a device is present, since null is skipped;
            // DeviceDto.Validate itself checks nothing.
            if (Device != null)
            {
                Device.Validate();
            }
        }
    }
}
