/*
 * Reply body carrying a RequestedActionDto and three lists of AccessibleOrganizationDto,
 * AccessibleDeviceGroupDto and AccessibleDeviceDto, each under its own camel-case key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class DescribeAccessibleAssetsResponse
    {
        public DescribeAccessibleAssetsResponse()
        {
        }

        /// <summary>
        /// All four parameters default to null, so a reply lacking some levels leaves those lists
        /// null rather than empty.
        /// </summary>
        public DescribeAccessibleAssetsResponse(RequestedActionDto requestedAction = null, IList<AccessibleOrganizationDto> accessibleOrganizations = null, IList<AccessibleDeviceGroupDto> accessibleDeviceGroups = null, IList<AccessibleDeviceDto> accessibleDevices = null)
        {
            RequestedAction = requestedAction;
            AccessibleOrganizations = accessibleOrganizations;
            AccessibleDeviceGroups = accessibleDeviceGroups;
            AccessibleDevices = accessibleDevices;
        }

        [JsonProperty(PropertyName = "requestedAction")]
        public RequestedActionDto RequestedAction { get; set; }

        /// <summary>
        /// No Validate here, so the nested items are not checked through this type.
        /// </summary>
        [JsonProperty(PropertyName = "accessibleOrganizations")]
        public IList<AccessibleOrganizationDto> AccessibleOrganizations { get; set; }

        [JsonProperty(PropertyName = "accessibleDeviceGroups")]
        public IList<AccessibleDeviceGroupDto> AccessibleDeviceGroups { get; set; }

        [JsonProperty(PropertyName = "accessibleDevices")]
        public IList<AccessibleDeviceDto> AccessibleDevices { get; set; }
    }
}
