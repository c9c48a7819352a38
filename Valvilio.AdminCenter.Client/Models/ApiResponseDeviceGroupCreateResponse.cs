/*
 * Envelope for the device group creation call, holding the created group result under "success"
 * and error entries under "errors".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseDeviceGroupCreateResponse
    {
        public ApiResponseDeviceGroupCreateResponse()
        {
        }

        public ApiResponseDeviceGroupCreateResponse(DeviceGroupCreateResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public DeviceGroupCreateResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

        public virtual void Validate()
        {
            // Delegates to DeviceGroupCreateResponse.Validate when Success is set; Errors is left
            // unchecked.
            Success?.Validate();
        }
    }
}
