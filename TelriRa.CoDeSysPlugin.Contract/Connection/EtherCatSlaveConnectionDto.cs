/*
 * EtherCAT slave connection, with no members beyond the base.
 */
using System.Runtime.Serialization;
using Portal.Api.Contract;

namespace TelriRa.CoDeSysPlugin.Contract.Connection
{
    [DataContract]
    public class EtherCatSlaveConnectionDto : ConnectionDto
    {
    }
}
