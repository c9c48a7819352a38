/*
 * Cloud tag identity; CloudDeviceDto equality compares both Id and Name.
 */
namespace TelriRa.ValriTec.WarpPlugin.Dtos
{
    using System;

    public sealed class CloudTagDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
