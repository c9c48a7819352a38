namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// request for create a device group
    /// </summary>
    public partial class DeviceGroupCreateRequest
    {
        /// <summary>
        /// Initializes a new instance of the DeviceGroupCreateRequest class.
        /// </summary>
        public DeviceGroupCreateRequest()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceGroupCreateRequest class.
        /// </summary>
        public DeviceGroupCreateRequest(DeviceGroupCreateDto deviceGroup = null)
        {
            // This wrapper has no Validate method and its DTO has none either, so no client-side
            // check runs on the group.
            DeviceGroup = deviceGroup;
        }

        /// <summary>
        /// device group object which should be created
        /// </summary>
        [JsonProperty(PropertyName = "deviceGroup")]
        public DeviceGroupCreateDto DeviceGroup { get; set; }
    }
}
