namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// response of organization creation
    /// </summary>
    public partial class OrganizationCreateResponse
    {
        /// <summary>
        /// Initializes a new instance of the OrganizationCreateResponse class.
        /// </summary>
        public OrganizationCreateResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the OrganizationCreateResponse class.
        /// </summary>
        public OrganizationCreateResponse(OrganizationDto organization = null)
        {
            // The reference is stored without a copy.
            Organization = organization;
        }

        /// <summary>
        /// created organization
        /// </summary>
        [JsonProperty(PropertyName = "organization")]
        public OrganizationDto Organization { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // Null passes, and OrganizationDto.Validate is empty, so this throws nothing for that
            // type and does not prove that an organization was returned.
            if (Organization != null)
            {
                Organization.Validate();
            }
        }
    }
}
