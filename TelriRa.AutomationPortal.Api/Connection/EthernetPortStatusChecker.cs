/*
 * Returns the first address in the given order that answers a ping within 100 ms, checking the
 * addresses one at a time.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.Remoting.Lifetime;
using TelriRa.AutomationPortal.Api.Connection.Protocols;

namespace TelriRa.AutomationPortal.Api.Connection
{
    public static class EthernetPortStatusChecker
    {
        public static string GetActiveVncIpAddress(IEnumerable<string> ipAddresses)
        {
            foreach (var ipAddress in ipAddresses)
            {
                if (Ping(ipAddress))
                {
                    return ipAddress;
                }
            }
            // An empty sequence, or one where no address answers, gives an empty string.
            return System.String.Empty;
        }
        private static bool Ping(string ipAddress)
        {
            var ping = new System.Net.NetworkInformation.Ping();
            // Any exception, such as one from a malformed address, is swallowed and the address
            // counts as unreachable, so the scan continues.
            try
            {
                if (ping.Send(ipAddress, 100).Status == IPStatus.Success)
                    return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
