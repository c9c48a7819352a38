namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// request for update a device group
    /// </summary>
    public partial class DeviceGroupUpdateRequest
    {
        /// <summary>
        /// Initializes a new instance of the DeviceGroupUpdateRequest class.
        /// </summary>
        public DeviceGroupUpdateRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceGroupUpdateRequest class.
        /// </summary>
        public DeviceGroupUpdateRequest(DeviceGroupUpdateDto deviceGroup = null)
        {
            // Neither this wrapper nor DeviceGroupUpdateDto defines a Validate method, so no
            // client-side check runs on the update.
            DeviceGroup = deviceGroup;
        }

        /// <summary>
        /// device group object which should be updated
        /// </summary>
        [JsonProperty(PropertyName = "deviceGroup")]
        public DeviceGroupUpdateDto DeviceGroup { get; set; }
    }
}
