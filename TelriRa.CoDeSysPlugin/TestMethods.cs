/*
 * Registered as a second IPortalCoDeSysPlugin whose public Test does nothing, while the private
 * Test overload drives a PortalApplicationService directly with a fixed sample connection. That
 * sample is a Modbus serial master connection named BFI1 on port 2, station "1", at 115200 baud
 * with 8 data bits, no parity and one stop bit, carrying three device infos at the coupler,
 * controller and firmware levels.
 */
using _3S.CoDeSys.Core.Components;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using CoDeSysPlugin.Interface;
using Portal.Api.Contract;
using System;
using System.Collections.Generic;

namespace TelriRa.CoDeSysPlugin
{
    /// <summary>
    /// Test methods are used to directly test the IPortalApplicationService implementation with the EndPoint test application.
    /// Just call one of these methods from the PortalCommunicationChannel.cs constructo e.g TestMethods.Test()
    /// </summary>
    [TypeGuid("{D9B61E51-4501-4492-8263-840D5224CA19}")]
    [SystemInterface("CoDeSysPlugin.Interface.IPortalCoDeSysPlugin")]
    public class TestMethods : IPortalCoDeSysPlugin
    {
        /// <summary>
        /// Implemented method
        /// </summary>
        public void Test()
        {

        }

        private void Test(PortalApplicationService service)
        {
            try
            {
                var connection = new ModbusSerialMasterBfiConnectionDto();
                connection.BaudRate = 115200;
                connection.DataBits = 8;
                connection.Parity = System.IO.Ports.Parity.None;
                connection.Port = 2;
                connection.StationNumber = "1";
                connection.StopBits = 1;
                connection.Name = "BFI1";
                // Each CoDeSysDeviceInfo pairs a Level with a type number, id string and version
                // string; the coupler and firmware entries share the id "0000 0001".
                connection.CoDeSysDeviceInfos.Add(new CoDeSysDeviceInfo { Level = Level.BeckhoffCoupler, Type = 92, Id = "0000 0001", Version = "3.4.0.0" });
                connection.CoDeSysDeviceInfos.Add(new CoDeSysDeviceInfo { Level = Level.Controller, Type = 90, Id = "0000 0002", Version = "3.5.1.0" });
                connection.CoDeSysDeviceInfos.Add(new CoDeSysDeviceInfo { Level = Level.Firmware, Type = 91, Id = "0000 0001", Version = "3.5.1.0" });
                // SetConnections receives a one-element list; any exception from it or from the
                // setup above is written to the console rather than rethrown.
                service.SetConnections(new List<ConnectionDto> { connection });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
    }
}
