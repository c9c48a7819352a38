namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// response for organization update
    /// </summary>
    public partial class OrganizationUpdateResponse
    {
        /// <summary>
        /// Initializes a new instance of the OrganizationUpdateResponse class.
        /// </summary>
        public OrganizationUpdateResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the OrganizationUpdateResponse class.
        /// </summary>
        public OrganizationUpdateResponse(OrganizationDto organization = null)
        {
            // The reference is stored without a copy.
            Organization = organization;
        }

        /// <summary>
        /// updated organization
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
            // type and does not prove that an organization came back.
            if (Organization != null)
            {
                Organization.Validate();
            }
        }
    }
}
