namespace Valvilio.AdminCenter.Client.Models
{
    using System.Collections;
    using System.Collections.Generic;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// response of get device group list
    /// </summary>
    public partial class DeviceGroupGetListResponse
    {
        /// <summary>
        /// Initializes a new instance of the DeviceGroupGetListResponse class.
        /// </summary>
        public DeviceGroupGetListResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the DeviceGroupGetListResponse class.
        /// </summary>
        public DeviceGroupGetListResponse(IList<DeviceGroupDto> deviceGroups = null)
        {
            // The list may be null as well as empty, so callers should check for both. No Validate
            // exists here, so the groups in the list are not validated by this wrapper.
            DeviceGroups = deviceGroups;
        }

        /// <summary>
        /// list of device groups
        /// </summary>
        [JsonProperty(PropertyName = "deviceGroups")]
        public IList<DeviceGroupDto> DeviceGroups { get; set; }

    }
}
