/*
 * Envelope for the category list call, pairing a "success" payload with an "errors" list; the
 * class defines no Validate method, so nothing here checks either part.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ApiResponseCategoryGetListResponse
    {
        public ApiResponseCategoryGetListResponse()
        {
        }

        /// <summary>
        /// Both arguments default to null, which gives an envelope with neither part set.
        /// </summary>
        public ApiResponseCategoryGetListResponse(CategoryGetListResponse success = default, IList<ErrorDto> errors = default)
        {
            Success = success;
            Errors = errors;
        }

        [JsonProperty(PropertyName = "success")]
        public CategoryGetListResponse Success { get; set; }

        [JsonProperty(PropertyName = "errors")]
        public IList<ErrorDto> Errors { get; set; }
    }
}
