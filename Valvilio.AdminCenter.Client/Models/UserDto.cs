/*
 * Describes a user as read from the service: identity fields, three flags, and three access lists
 * for organizations, device groups and devices. Validate is what the user responses call. It walks
 * each access list and validates every non-null entry, so one call covers the whole nested graph,
 * while null lists and null elements are skipped.
 */
namespace Valvilio.AdminCenter.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class UserDto
    {
        public UserDto()
        {
        }

        /// <summary>
        /// Id and the three flags are required arguments; strings and access lists default to null,
        /// so a user built from only those values has no access lists and its Validate does
        /// nothing.
        /// </summary>
        public UserDto(Guid id, bool isSuperUser, bool isApplication, bool isAllowedToReadUserPermissions, string name = default(string), string identityName = default(string), string email = default(string), IList<AccessOrganizationDto> accessOrganizations = default(IList<AccessOrganizationDto>), IList<AccessDeviceGroupDto> accessDeviceGroups = default(IList<AccessDeviceGroupDto>), IList<AccessDeviceDto> accessDevices = default(IList<AccessDeviceDto>))
        {
            Id = id;
            Name = name;
            IdentityName = identityName;
            Email = email;
            IsSuperUser = isSuperUser;
            IsApplication = isApplication;
            IsAllowedToReadUserPermissions = isAllowedToReadUserPermissions;
            AccessOrganizations = accessOrganizations;
            AccessDeviceGroups = accessDeviceGroups;
            AccessDevices = accessDevices;
        }

        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "identityName")]
        public string IdentityName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "isSuperUser")]
        public bool IsSuperUser { get; set; }

        [JsonProperty(PropertyName = "isApplication")]
        public bool IsApplication { get; set; }

        [JsonProperty(PropertyName = "isAllowedToReadUserPermissions")]
        public bool IsAllowedToReadUserPermissions { get; set; }

        /// <summary>
        /// The three access lists are independent, and any of them may be null, empty or hold null
        /// entries.
        /// </summary>
        [JsonProperty(PropertyName = "accessOrganizations")]
        public IList<AccessOrganizationDto> AccessOrganizations { get; set; }

        [JsonProperty(PropertyName = "accessDeviceGroups")]
        public IList<AccessDeviceGroupDto> AccessDeviceGroups { get; set; }

        [JsonProperty(PropertyName = "accessDevices")]
        public IList<AccessDeviceDto> AccessDevices { get; set; }

        /// <summary>
        /// Lists are walked in a fixed order: organizations, then device groups, then devices. If
        /// an entry's Validate throws, the later lists are not reached.
        /// </summary>
        public virtual void Validate()
        {
            if (AccessOrganizations != null)
            {
                foreach (var element in AccessOrganizations)
                {
                    // Null elements are skipped, so an array like [null, x] validates only x.
                    if (element != null)
                        element.Validate();
                }
            }

            if (AccessDeviceGroups != null)
            {
                foreach (var element in AccessDeviceGroups)
                {
                    if (element != null)
                        element.Validate();
                }
            }

            if (AccessDevices != null)
            {
                foreach (var element in AccessDevices)
                {
                    if (element != null)
                        element.Validate();
                }
            }
        }
    }
}
