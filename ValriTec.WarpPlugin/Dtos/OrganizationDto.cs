/*
 * Plain settable pair of an organization's Guid id and name.
 */
namespace TelriRa.ValriTec.WarpPlugin.Dtos
{
    using System;

    public class OrganizationDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
