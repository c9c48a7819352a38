/*
 * Holds DtoRule entries read from "validationRules"; the list is kept as received and stays null
 * when the key is missing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Valvilio.AdminCenter.Client.Models
{
    public class ConfigDto
    {
        public ConfigDto()
        {
        }

        public ConfigDto(IList<DtoRule> validationRules = null)
        {
            ValidationRules = validationRules;
        }

        [JsonProperty(PropertyName = "validationRules")]
        public IList<DtoRule> ValidationRules { get; set; }
    }
}
