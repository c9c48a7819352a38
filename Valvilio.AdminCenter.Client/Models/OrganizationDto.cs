namespace Valvilio.AdminCenter.Client.Models
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Organization dto to transfer
    /// </summary>
    public partial class OrganizationDto
    {
        /// <summary>
        /// Initializes a new instance of the OrganizationDto class.
        /// </summary>
        public OrganizationDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the OrganizationDto class.
        /// </summary>
        /// <param name="id">organization Id </param>
        public OrganizationDto(Guid id, string name = null, string fingerprint = null, IList<Guid?> childOrganizations = null, IList<Guid?> childDeviceGroups = null, Guid? parentOrganization = default(Guid?), IList<Guid?> cloudTags = null)
        {
            // Only Id is required; every other argument defaults to null.
            Id = id;
            Name = name;
            // Fingerprint is an opaque string; nothing here derives or checks it.
            Fingerprint = fingerprint;
            // The id lists hold nullable Guids, so null entries are representable.
            // ChildOrganizations, ChildDeviceGroups and CloudTags may each be null rather than
            // empty.
            ChildOrganizations = childOrganizations;
            ChildDeviceGroups = childDeviceGroups;
            // ParentOrganization is nullable here, while the create and update models require a
            // Guid parent; a null parent is representable only in this model.
            ParentOrganization = parentOrganization;
            CloudTags = cloudTags;
        }

        /// <summary>
        /// organization Id
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// organization name
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// fingerprint value
        /// </summary>
        [JsonProperty(PropertyName = "fingerprint")]
        public string Fingerprint { get; set; }

        /// <summary>
        /// children organization id list
        /// </summary>
        [JsonProperty(PropertyName = "childOrganizations")]
        public IList<Guid?> ChildOrganizations { get; set; }

        /// <summary>
        /// children device group id list
        /// </summary>
        [JsonProperty(PropertyName = "childDeviceGroups")]
        public IList<Guid?> ChildDeviceGroups { get; set; }

        /// <summary>
        /// parent organization id
        /// </summary>
        [JsonProperty(PropertyName = "parentOrganization")]
        public Guid? ParentOrganization { get; set; }

        /// <summary>
        /// cloud tag id
        /// </summary>
        [JsonProperty(PropertyName = "cloudTags")]
        public IList<Guid?> CloudTags { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
        }
    }
}
