/*
 * Envelope for the device list call, with "success" and "errors" parts; no Validate method exists
 * here.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseDeviceGetListResponse
    {
        public ApiResponseDeviceGetListResponse()
        {
        }

        /// <summary>
        /// Both arguments default to null.
        /// </summary>
        public ApiResponseDeviceGetListResponse(DeviceGetListResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public DeviceGetListResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }
    }
}
