namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Organization wrapper
    /// </summary>
    public partial class OrganizationGetResponse
    {
        /// <summary>
        /// Initializes a new instance of the OrganizationGetResponse class.
        /// </summary>
        public OrganizationGetResponse()
        {
        }

        /// <summary>
        /// Initializes a new instance of the OrganizationGetResponse class.
        /// </summary>
        public OrganizationGetResponse(OrganizationDto organization = null)
        {
            // Null is accepted; the reference is kept, not copied.
            Organization = organization;
        }

        /// <summary>
        /// Organization object.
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
            // A response without an organization validates cleanly, so check Organization for null
            // after calling this.
            if (Organization != null)
            {
                Organization.Validate();
            }
        }
    }
}
