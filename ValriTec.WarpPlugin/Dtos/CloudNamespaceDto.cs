/*
 * Holds a namespace's Guid id and name. CreateEmpty returns an instance with Guid.Empty and an
 * empty string instead of null.
 */
namespace TelriRa.ValriTec.WarpPlugin.Dtos
{
    using System;

    public class CloudNamespaceDto
    {
        public static CloudNamespaceDto CreateEmpty()
        {
            return new CloudNamespaceDto { Id = Guid.Empty, Name = string.Empty };
        }
        
        public Guid Id { get; set; }

        public string Name { get; set; }
    }
}
