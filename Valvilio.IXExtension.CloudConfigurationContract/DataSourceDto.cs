/*
 * Serializable data contract that pairs a name with a data type string. The constructor requires
 * both to contain non-blank text before either is stored.
 */
using System;
using System.Runtime.Serialization;

namespace Valvilio.IXExtension.CloudConfigurationContract
{
    [DataContract]
    public sealed class DataSourceDto
    {
        public DataSourceDto(String name, String dataType)
        {
            // Null, empty or whitespace-only text all throw ArgumentNullException, so a name of "
            // " fails here too.
            if (String.IsNullOrWhiteSpace(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (String.IsNullOrWhiteSpace(dataType))
            {
                throw new ArgumentNullException(nameof(dataType));
            }

            Name = name;
            DataType = dataType;
        }

        [DataMember]
        public String Name { get; private set; }

        [DataMember]
        public String DataType { get; private set; }
    }
}
