/*
 * Envelope for the seed organization create-or-update call, with the result under "success" and
 * error entries under "errors"; no validation step is defined.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseCreateOrUpdateSeedOrganizationResponse
    {
        public ApiResponseCreateOrUpdateSeedOrganizationResponse()
        {
        }

        /// <summary>
        /// Stores both arguments as passed; the list is kept by reference, so later edits to it are
        /// visible here.
        /// </summary>
        public ApiResponseCreateOrUpdateSeedOrganizationResponse(CreateOrUpdateSeedOrganizationResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public CreateOrUpdateSeedOrganizationResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }
    }
}
