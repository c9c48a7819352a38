/*
 * Envelope for the device group list call, pairing a "success" payload with an "errors" list; it
 * defines no Validate.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseDeviceGroupGetListResponse
    {
        public ApiResponseDeviceGroupGetListResponse()
        {
        }

        /// <summary>
        /// Both arguments default to null and are stored as given.
        /// </summary>
        public ApiResponseDeviceGroupGetListResponse(DeviceGroupGetListResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public DeviceGroupGetListResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }
    }
}
