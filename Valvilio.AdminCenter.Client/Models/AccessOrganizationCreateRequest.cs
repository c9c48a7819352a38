/*
 * Wraps one organization access creation payload under the JSON key "accessOrganization" and
 * forwards validation to it.
 */
using Newtonsoft.Json;

namespace Valvilio.AdminCenter.Client.Models
{
    public class AccessOrganizationCreateRequest
    {
        public AccessOrganizationCreateRequest()
        {
        }

        public AccessOrganizationCreateRequest(AccessOrganizationCreateDto accessOrganization = default)
        {
            AccessOrganization = accessOrganization;
        }

        [JsonProperty(PropertyName = "accessOrganization")]
        public AccessOrganizationCreateDto AccessOrganization { get; set; }

        public virtual void Validate()
        {
            // A null payload makes this a no-op, so an empty request passes validation.
            AccessOrganization?.Validate();
        }
    }
}
