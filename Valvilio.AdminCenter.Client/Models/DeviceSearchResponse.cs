namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Device search wrapper
    /// </summary>
    public partial class DeviceSearchResponse
    {
        /// <summary>
        /// Initializes a new instance of the DeviceSearchResponse class.
        /// </summary>
        public DeviceSearchResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceSearchResponse class.
        /// </summary>
        public DeviceSearchResponse(DeviceDto device = null)
        {
            // Null is accepted; the reference is stored as given.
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
            // This holds a single device, not a list. A null Device passes, so Validate alone
            // cannot tell an empty result from a filled one.
            if (Device != null)
            {
                Device.Validate();
            }
        }
    }
}
