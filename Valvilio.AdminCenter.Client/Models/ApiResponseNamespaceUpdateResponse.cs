/*
 * Envelope for a namespace-update reply holding the "success" payload and the "errors" list, each
 * bound by its JsonProperty name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseNamespaceUpdateResponse
    {
        public ApiResponseNamespaceUpdateResponse()
        {
        }

        public ApiResponseNamespaceUpdateResponse(NamespaceUpdateResponse success = null, IList<ErrorDto> errors = null)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public NamespaceUpdateResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }

        /// <summary>
        /// Checks reach only the NamespaceUpdateResponse in Success, and only when one was set; the
        /// Errors list is left as received.
        /// </summary>
        public virtual void Validate()
        {
            if(Success != null) { Success.Validate(); }
        }
    }
}
