/*
 * Envelope for the seed user create-or-update call, carrying the result under "success" and error
 * entries under "errors"; nothing here validates either part.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseCreateOrUpdateSeedUserResponse
    {
        public ApiResponseCreateOrUpdateSeedUserResponse()
        {
        }

        /// <summary>
        /// Both arguments default to null and are stored without checks.
        /// </summary>
        public ApiResponseCreateOrUpdateSeedUserResponse(CreateOrUpdateSeedUserResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public CreateOrUpdateSeedUserResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }
    }
}
