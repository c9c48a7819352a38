/*
 * Serializable data contract that carries one Guid, fixed when the object is built.
 */
using System;
using System.Runtime.Serialization;

namespace Valvilio.IXExtension.CloudConfigurationContract
{
    [DataContract]
    public sealed class CloudConfigurationDto
    {
        /// <summary>
        /// The Guid is stored exactly as given, with no validation.
        /// </summary>
        public CloudConfigurationDto(Guid namespaceId)
        {
            NamespaceId = namespaceId;
        }

        [DataMember]
        public Guid NamespaceId { get; private set; }
    }
}
