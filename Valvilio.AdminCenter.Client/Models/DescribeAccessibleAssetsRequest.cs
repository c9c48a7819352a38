/*
 * Request body combining an identity name, a RequestedActionDto and three field-name lists for
 * organizations, device groups and devices. Newtonsoft binds each to its camel-case JSON key, and
 * the type has no Validate.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class DescribeAccessibleAssetsRequest
    {
        public DescribeAccessibleAssetsRequest()
        {
        }

        /// <summary>
        /// Every parameter is optional, so any subset can be set; unset lists stay null rather than
        /// empty.
        /// </summary>
        public DescribeAccessibleAssetsRequest(string identityName = null, RequestedActionDto requestedAction = null, IList<string> organizationFields = null, IList<string> deviceGroupFields = null, IList<string> deviceFields = null)
        {
            IdentityName = identityName;
            RequestedAction = requestedAction;
            OrganizationFields = organizationFields;
            DeviceGroupFields = deviceGroupFields;
            DeviceFields = deviceFields;
        }

        [JsonProperty(PropertyName = "identityName")]
        public string IdentityName { get; set; }

        [JsonProperty(PropertyName = "requestedAction")]
        public RequestedActionDto RequestedAction { get; set; }

        /// <summary>
        /// The strings are passed through unchecked; nothing here matches them against real field
        /// names.
        /// </summary>
        [JsonProperty(PropertyName = "organizationFields")]
        public IList<string> OrganizationFields { get; set; }

        [JsonProperty(PropertyName = "deviceGroupFields")]
        public IList<string> DeviceGroupFields { get; set; }

        [JsonProperty(PropertyName = "deviceFields")]
        public IList<string> DeviceFields { get; set; }
    }
}
