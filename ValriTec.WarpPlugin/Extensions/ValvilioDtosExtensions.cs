/*
 * Converts between the plugin's DTOs and the Valvilio admin-center client models in both
 * directions. Local cloud tags become create requests bound to one namespace, while remote
 * organizations and tags are reduced to their id and name. Each method is a lazy LINQ projection,
 * so nothing converts until the result is enumerated.
 */
using TelriRa.ValriTec.WarpPlugin.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelriRa.ValriTec.WarpPlugin.Extensions
{
    using Dtos = Valvilio.AdminCenter.Client.Models;

    internal static class ValvilioDtosExtensions
    {

        internal static IEnumerable<Dtos.CloudTagCreateDto> ToValvilioCloudTagCreateDtos(this IEnumerable<CloudTagDto> source, Guid namespaceId, string description)
        {
            // Only the name varies per tag; every request gets an empty category list, multiplier
            // 1, 10-second sampling, a 0.001 deadband and logging on.
            return source.Select(tag => new Dtos.CloudTagCreateDto()
            {
                Name = tag.Name,
                NamespaceProperty = namespaceId,
                Categories = new List<string>(),
                Description = description,
                TransferMultiplier = 1,
                SampleIntervalInSeconds = 10,
                Deadband = 0.001,
                LogValues = true,
            });
        }
        internal static IEnumerable<OrganizationDto> ToOrganizationDtos(this IEnumerable<Dtos.OrganizationDto> source)
        {
            return source.Select(org => new OrganizationDto()
            {
                Id = org.Id,
                Name = org.Name
            });
        }

        internal static IEnumerable<CloudTagDto> ToCloudTagDtos(this IEnumerable<Dtos.CloudTagDto> source)
        {
            // Only Id and Name are copied into the local tag.
            return source.Select(org => new CloudTagDto()
            {
                Id = org.Id,
                Name = org.Name
            });
        }
    }
}
