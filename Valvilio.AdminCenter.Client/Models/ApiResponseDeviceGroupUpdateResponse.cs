/*
 * Envelope for the device group update call, with the updated result under "success" and error
 * entries under "errors".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseDeviceGroupUpdateResponse
    {
        public ApiResponseDeviceGroupUpdateResponse()
        {
        }

        public ApiResponseDeviceGroupUpdateResponse(DeviceGroupUpdateResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public DeviceGroupUpdateResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

        public virtual void Validate()
        {
            // Validation covers Success alone and is skipped when it is null, as in a body that
            // carries only errors.
            Success?.Validate();
        }
    }
}
