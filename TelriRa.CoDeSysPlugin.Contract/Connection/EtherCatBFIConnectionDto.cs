/*
 * EtherCAT BFI connection, adding a slot struct definition to the base fields.
 */
using System.Runtime.Serialization;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
    [DataContract]
    public class EtherCatBFIConnectionDto : ConnectionDto
    {
        [DataMember]
        public SlotStructDefinition StructDefinition { get; set; }
    }
}
