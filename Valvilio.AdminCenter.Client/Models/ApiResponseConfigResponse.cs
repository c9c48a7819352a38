/*
 * Envelope for the configuration call, with the configuration under "success" and error entries
 * under "errors"; it performs no validation.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseConfigResponse
    {
        public ApiResponseConfigResponse()
        {
        }

        /// <summary>
        /// Both parts default to null.
        /// </summary>
        public ApiResponseConfigResponse(ConfigResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public ConfigResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }
    }
}
