/*
 * Reads the created organization access entry from the JSON key "accessOrganization" and forwards
 * validation to it.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessOrganizationCreateResponse
    {
        public AccessOrganizationCreateResponse()
        {
        }

        public AccessOrganizationCreateResponse(AccessOrganizationDto accessOrganization = default)
        {
            AccessOrganization = accessOrganization;
        }

        [JsonProperty(PropertyName = "accessOrganization")]
        public AccessOrganizationDto AccessOrganization { get; set; }

        public virtual void Validate()
        {
            // When the body has no "accessOrganization", the property is null and the call is
            // skipped.
            AccessOrganization?.Validate();
        }
    }
}
