/*
 * Envelope for the device creation call, with the created result under "success" and error entries
 * under "errors".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseDeviceCreateResponse
    {
        public ApiResponseDeviceCreateResponse()
        {
        }

        public ApiResponseDeviceCreateResponse(DeviceCreateResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public DeviceCreateResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

        public virtual void Validate()
        {
            // Only Success is validated, and only if present; an error-only body passes, and the
            // Errors list is never examined.
            Success?.Validate();
        }
    }
}
