namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// request for create a new device
    /// </summary>
    public partial class DeviceCreateRequest
    {
        /// <summary>
        /// Initializes a new instance of the DeviceCreateRequest class.
        /// </summary>
        public DeviceCreateRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceCreateRequest class.
        /// </summary>
        public DeviceCreateRequest(DeviceCreateDto device = null)
        {
            // Null is allowed here; the constructor stores the reference as given.
            Device = device;
        }

        /// <summary>
        /// device object which should be created
        /// </summary>
        [JsonProperty(PropertyName = "device")]
        public DeviceCreateDto Device { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A request with no device passes this check, since a null Device is skipped; only a
            // present device's own Validate can throw.
            if (Device != null)
            {
                Device.Validate();
            }
        }
    }
}
