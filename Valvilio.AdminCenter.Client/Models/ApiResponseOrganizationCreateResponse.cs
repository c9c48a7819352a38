/*
 * Envelope for an organization-create reply: Success carries the payload from "success", Errors
 * the entries from "errors", and Validate forwards to the payload.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseOrganizationCreateResponse
    {
        public ApiResponseOrganizationCreateResponse()
        {
        }

        public ApiResponseOrganizationCreateResponse(OrganizationCreateResponse success = null, IList<ErrorDto> errors = null)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public OrganizationCreateResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

        /// <summary>
        /// Forwards to OrganizationCreateResponse.Validate only when Success is non-null, so an
        /// error-only reply passes; Errors is not checked.
        /// </summary>
        public virtual void Validate()
        {
            if(Success != null) { Success.Validate(); }
        }
    }
}
