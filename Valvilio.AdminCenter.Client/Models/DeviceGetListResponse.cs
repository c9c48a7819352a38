namespace Valvilio.AdminCenter.Client.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// response of get device list
    /// </summary>
    public partial class DeviceGetListResponse
    {
        /// <summary>
        /// Initializes a new instance of the DeviceGetListResponse class.
        /// </summary>
        public DeviceGetListResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceGetListResponse class.
        /// </summary>
        public DeviceGetListResponse(IList<DeviceDto> devices = null)
        {
            // The list is stored as given, not copied, and may be null. There is no Validate here,
            // so list items are never validated through this wrapper.
            Devices = devices;
        }

        /// <summary>
        /// list of devices
        /// </summary>
        [JsonProperty(PropertyName = "devices")]
        public IList<DeviceDto> Devices { get; set; }

    }
}
