/*
 * Drives PortalApplicationService inside a fresh CodesysHost per test and checks the objects it
 * leaves in the project tree. These cover devices, tasks, parameters, I/O mappings, global
 * variables, generated programs and data types, plus the build and network-scan commands. Objects
 * are found by name, and every name the service creates carries the P_ prefix the host sets.
 * Several tests depend on call order: ConfigureTasks creates the tasks that SetConnections and
 * DefineIOMappings refer to later. The Parameter and Dut helpers at the end read a device
 * parameter by connector index and id, and read a data type's declaration text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.TaskConfig;
using CoDeSys.Sdk;
using Portal.Api.Contract;
using TelriRa.CoDeSysPlugin.CodesysObjects;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CoDeSysPlugin.Services;
using Xunit;
using static CoDeSysPlugin.Tests.CodesysHost;

namespace CoDeSysPlugin.Tests
{
    /// <summary>
    /// Each test builds its own host, so no project state carries over between tests.
    /// </summary>
    public class PortalApplicationServiceTests
    {
        [Fact]
        public void CreateProject_SetsUpTheDevice_AndOpeningItAgainKeepsIt()
        {
            var host = new CodesysHost();

            Assert.True(host.CreateProject());
            host.Service.SaveProject();
            host.Service.CloseProject();
            // Saving, closing and reopening the same file with the same device arguments must
            // leave the device tree checked below intact.
            Assert.True(host.Service.OpenProjectAdvanced(CodeSysPluginHost.Device, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Machine.project"), 4096, "PLC", "1.0", "3.5.16.0", true));

            // P_Device holds a single child, the PLC logic, whose single child must be the
            // project's active application.
            var plcLogic = host.Stub(host["P_Device"].SubObjectGuids.Single());
            Assert.Equal(typeof(PlcLogicObject), plcLogic.ObjectType);
            Assert.Equal(host.Project.ActiveApplication, plcLogic.SubObjectGuids.Single());
            Assert.True(host.Object<ApplicationObject>("Application").CreateBootApplicationOnOnlineChange);
            Assert.Equal(typeof(POUObject), host["PLC_PRG"].ObjectType);
            Assert.Equal(typeof(SymbolConfigObject), host["Symbol configuration"].ObjectType);
            Assert.Equal(new Version(3, 5, 16, 0), host.Compiler.CompilerVersion);
        }

        [Fact]
        public void CreateProject_WithAnUnknownCompilerVersion_SetsTheNewest()
        {
            var host = new CodesysHost();

            Assert.True(host.Service.CreateProject(System.IO.Path.GetTempPath(), "Machine", 4096, "PLC", "1.0", "3.5.99.0", false));
            Assert.Equal(new Version(3, 5, 17, 0), host.Compiler.CompilerVersion);
        }

        [Fact]
        public void ConfigureTasks_AddsTheTasksOfTheConnections_AndRemovesTheOthers()
        {
            var host = new CodesysHost();
            host.CreateProject();

            // A serial master brings the RTU bus task with its 200 ms interval; the main task runs
            // only PLC_PRG.
            host.Service.ConfigureTasks(new List<ConnectionDto> { new ModbusSerialMasterConnectionDto() });
            Assert.Equal("PLC_PRG", host.Object<ITaskObject>("P_MainTask").POUs.Single().Name);
            Assert.Equal("T#200ms", host.Object<ITaskObject>("P_BusTaskRTU").Interval);

            // A second call replaces the task set. P_BusTaskRTU from the first call is gone, and
            // the task-typed objects are exactly these two, in this order.
            host.Service.ConfigureTasks(new List<ConnectionDto> { new EtherCatSlaveConnectionDto(), new ModbusTcpMasterConnectionDto() });
            var tasks = host.Objects.Where(x => typeof(ITaskObject).IsAssignableFrom(x.ObjectType)).Select(x => x.Name);
            Assert.Equal(new[] { "P_BusTaskTCP", "EtherCAT_Master" }, tasks);
        }

        [Fact]
        public void SetConnections_CreatesTheDevicesParametersAndIoMappings()
        {
            // Each description's connectors and parameter ids decide where the assertions below
            // look. Info(n) on a connection selects Device(n).
            var host = new CodesysHost(
                Device(110, () => new[] { new Connector(), new Connector(new Parameter(0, "IP")) }),
                Device(111, () => new[] { new Connector(), new Connector() }),
                Device(112, () => new[] { new Connector(new Parameter(9100, "Station"), new Parameter(9102, "IP")) }),
                Device(120, () => new[] { new Connector(), new Connector(new[] { 9200, 9202, 9203, 9204, 9206 }.Select(x => new Parameter(x, "COM")).ToArray()) }),
                Device(121, () => new Connector[0]),
                Device(122, () => new[] { new Connector(new Parameter(9100, "Station")) }),
                Device(130, () => new[] { new Connector(), new Connector(), new Connector() }),
                Device(131, () => new[] { new Connector(new Parameter(1627389952, "Init commands")) }),
                Device(132, () => new[] { new Connector(new Parameter(1, "In", ChannelType.Input, description: "1"), new Parameter(2, "In", ChannelType.Input, description: "0")) }),
                Device(140, () => new[] { new Connector(), new Connector { Slots = 2 } }),
                Device(141, () => new[] { new Connector(), new Connector(new Parameter(1, "Inputs", ChannelType.Input, "std:BYTE")) }));
            host.CreateProject();
            // bits is shared by the TCP slot and the programmable I/O slot; its DI0 and DI1 become
            // the mapped variables.
            var bits = new SlotStructEntry { Name = "DIB", DataType = "BYTE", StructEntries = { new SlotStructEntry { Name = "DI0" }, new SlotStructEntry { Name = "DI1" } } };
            var tcp = new ModbusTcpMasterConnectionDto
            {
                Name = "Tcp", MasterIpAddress = "127.0.0.1", SlaveIpAddress = "127.0.0.2", StationNumber = "1",
                CoDeSysDeviceInfos = { Info(110, Level.Information), Info(111, Level.Warning), Info(112, Level.Success) },
                StructDefinition = new SlotStructDefinition { Channels = new List<ChannelConfiguration> { new ChannelConfiguration { Name = "Read", AccessRight = "ReadWrite", ReadLength = 1, Trigger = Trigger.Cycle } } },
                Slots = { new Slot { Name = "In", StructName = "P_In", ModbusSlaveInitInfos = { new ModbusSlaveInitInfo { Value = 5, Name = "Mode" } },
                    StructDefinition = new SlotStructDefinition { StructEntries = { new SlotStructEntry { IsInput = true, StructEntries = { bits } } } } } }
            };
            var rtu = new ModbusSerialMasterConnectionDto
            {
                Name = "Rtu", Port = 2, BaudRate = 19200, Parity = System.IO.Ports.Parity.Even, StationNumber = "3",
                CoDeSysDeviceInfos = { Info(120, Level.Information), Info(121, Level.Warning), Info(122, Level.Success) },
                StructDefinition = new SlotStructDefinition { Channels = new List<ChannelConfiguration>() }
            };
            var ecat = new EtherCatSlaveConnectionDto
            {
                Name = "Ecat", CoDeSysDeviceInfos = { Info(130, Level.Master), Info(131) },
                Slots = { new Slot { Name = "S1", CodesysDeviceInfo = Info(132), ValidParameterLength = 1, ModbusSlaveInitInfos = { new ModbusSlaveInitInfo { Value = 3, Name = "Filter" } },
                    StructDefinition = new SlotStructDefinition { StructEntries = { new SlotStructEntry { Name = "DI0", Index = "0" } } } } }
            };
            var pio = new ProgrammableIoConnectionDto
            {
                Name = "Pio", CoDeSysDeviceInfos = { Info(140) },
                Slots = { new Slot { Name = "M1", CodesysDeviceInfo = Info(141), StructDefinition = new SlotStructDefinition { StructEntries = { bits } } } }
            };
            var connections = new List<ConnectionDto> { tcp, rtu, ecat, pio };
            // This must run first, because the TCP master's bus cycle task is looked up among the
            // tasks it creates.
            host.Service.ConfigureTasks(connections);

            var guids = host.Service.SetConnections(connections);

            // Keys are connection names, and Pio gets no entry. The keys are sorted so that
            // dictionary order does not matter.
            Assert.Equal(new[] { "Ecat", "Rtu", "Tcp" }, guids.Keys.OrderBy(x => x));
            Assert.Equal("P_Modbus_TCP_Slave_Tcp", host.Stub(guids["Tcp"]).Name);
            Assert.Equal("[127, 0, 0, 1]", Parameter(host, "P_Ethernet", 1, 0).Value);
            var tcpSlave = host.Object<DeviceObject>("P_Modbus_TCP_Slave_Tcp").Connectors[0].HostParameterSet;
            // On the slave, which has device 112's layout, the slave address goes to parameter
            // 9102 and the station number to 9100.
            Assert.Equal(new[] { "[127, 0, 0, 2]", "1" }, new[] { 9102L, 9100 }.Select(x => tcpSlave.GetParameter(x).Value));
            // The Mode init value 5 lands in sub-element 2 of parameter 7100.
            Assert.Equal(new[] { "5", "8209" }, new[] { 2, 1 }.Select(i => tcpSlave.GetParameter(7100).SubElements[i].Value));
            // Exactly one host parameter of the slave is an input channel. Its first sub-element
            // holds one child per bit of DIB.
            var readChannel = tcpSlave.Cast<IParameter>().Single(x => x.ChannelType == ChannelType.Input).SubElements[0];
            // Mapping paths run Application, connection, slot, entry. DIB adds no level, so
            // sub-element 1 maps to DI1.
            Assert.Equal("Application.Tcp.In.DI1", readChannel.SubElements[1].IoMapping.VariableMappings[0].Variable);
            // Port 2 gives the device name P_Modbus_COM2. Parity.Even is written as the quoted
            // 'EVEN' in parameter 9202 on connector 1, matching device 120.
            Assert.Equal("'EVEN'", Parameter(host, "P_Modbus_COM2", 1, 9202).Value);
            // The RTU connection's station number "3" goes to parameter 9100, as declared by
            // device 122.
            Assert.Equal("3", Parameter(host, "P_Modbus_Slave_COM_Port_Rtu", 0, 9100).Value);
            Assert.Equal("16#8010", Parameter(host, "P_Ecat_Slave", 0, 1627394048).SubElements[0].Value);
            // Device 132's parameter 2 has the description "0", the same as DI0's Index, and it
            // carries DI0's mapping.
            Assert.Equal("Application.Ecat.S1.DI0", Parameter(host, "S1", 0, 2).IoMapping.VariableMappings[0].Variable);
            // This holds only because ConfigureTasks created P_BusTaskTCP before SetConnections
            // ran.
            Assert.Equal(host["P_BusTaskTCP"].ObjectGuid, host.Object<DeviceObject>("P_Modbus_TCP_Master").DriverInfo.BusCycleTaskGuid);
            // Device 141's byte input on connector 1 maps its first bit to DI0 of the shared bits
            // entry.
            Assert.Equal("Application.Pio.M1.DI0", Parameter(host, "M1", 1, 1).SubElements[0].IoMapping.VariableMappings[0].Variable);
        }

        [Fact]
        public void DeclareVariablesInGvl_AddsReplacesAndRemovesDeclarations()
        {
            var host = new CodesysHost();
            host.CreateProject();

            host.Service.DeclareVariablesInGVL(new List<Variable> { new StandardVariable { Name = "A", Type = "INT", Ix = true }, new StandardVariable { Name = "B", Type = "BOOL" } });
            host.Service.DeclareVariablesInGVL(new List<Variable> { new StandardVariable { Name = "A", Type = "DINT" }, new StandardVariable { Name = "C", Type = "WORD" } });

            // The second call replaces the whole GVL: A becomes DINT, C is added, and B, now
            // absent, is dropped.
            Assert.Equal(new[] { "A:DINT", "C:WORD" }, host.Service.GetGvlVariableDeclarations("P_GVL").Select(x => x.Name + ":" + x.Type));
            var symbols = host.Object<SymbolConfigObject>("Symbol configuration").SelectedSignatures.Single();
            // Only A ends up in the symbol configuration.
            Assert.Equal("A", symbols.Variables.Single().Name);
        }

        [Fact]
        public void DefineIoMappings_WritesTheMappingProgram_OnceAndIntoTheMainTask()
        {
            var host = new CodesysHost();
            host.CreateProject();
            var connections = new List<ConnectionDto>();
            host.Service.ConfigureTasks(connections);

            host.Service.DefineIOMappings(new List<Variable> { new StandardVariable { Name = "Start", Type = "BOOL", IOAddress = "Tcp.In.DI0", IoIsInput = true } }, connections);
            host.Service.DefineIOMappings(new List<Variable> { new StandardVariable { Name = "Stop", Type = "BOOL", IOAddress = "Tcp.In.DI1", IoIsInput = true } }, connections);

            var text = ((STImplementationObject)host.Object<POUObject>("P_IOMapping").Implementation).TextDocument.Text;
            // Each call rewrites P_IOMapping from its own list, so Start from the first call is
            // gone and only Stop's handler line remains.
            Assert.Contains(".Handler(Stop);\nTcp.In.DI1;", text);
            Assert.DoesNotContain("Start", text);
            // The program is added to P_MainTask, which the ConfigureTasks call above created from
            // an empty connection list.
            Assert.Contains(host.Object<ITaskObject>("P_MainTask").POUs, x => x.Name == "P_IOMapping");
        }

        [Fact]
        public void DutObjectGenerator_WritesTheStructOfTheSlots()
        {
            var host = new CodesysHost();
            host.CreateProject();
            var generator = host.Container.GetExportedValue<IDutObjectGenerator>();
            // An unnamed entry whose child DI0 carries a comment. Inside P_In, the comment becomes
            // a line above the declaration.
            var entries = new SlotStructEntry { StructEntries = { new SlotStructEntry { Name = "DI0", DataType = "BOOL", Comment = "Start" } } };

            // In names the struct P_In, so it becomes a member of that type. Raw has NumberOfPins
            // 3 and no entries, so it becomes ARRAY[0..3] OF WORD.
            generator.AddDutContent("P_Io", new[] { new Slot { Name = "In", StructName = "P_In", StructDefinition = new SlotStructDefinition { StructEntries = { entries } } }, new Slot { Name = "Raw", NumberOfPins = 3, StructDefinition = new SlotStructDefinition() } });
            generator.Generate(host.Container.GetExportedValue<ICodesysProjectService>().GetPortalFolderNode());

            // Line endings must match exactly: the TYPE and STRUCT frame uses CR LF, while member
            // lines end with LF.
            Assert.Equal("TYPE P_Io :\r\nSTRUCT\r\nIn: P_In;\nRaw: ARRAY[0..3] OF WORD;\n\r\nEND_STRUCT\r\nEND_TYPE", Dut(host, "P_Io"));
            // The entry lines here use Environment.NewLine, so the expected text differs between
            // Windows and other platforms.
            Assert.Equal($"TYPE P_In :\r\nSTRUCT\r\n\t// Start{Environment.NewLine}\tDI0: BOOL;{Environment.NewLine}\r\nEND_STRUCT\r\nEND_TYPE", Dut(host, "P_In"));
            // Exactly two data types exist, P_Io and P_In.
            Assert.Equal(2, host.Objects.Count(x => x.ObjectType == typeof(DUTObject)));
        }

        [Fact]
        public void BuildProject_RunsTheBuildCommandOfTheHost()
        {
            var host = new CodesysHost();
            host.CreateProject();

            host.Service.BuildProject(CodeSysPluginHost.Device);
            host.Service.BuildProject(CodeSysPluginHost.BcsAutomationSettings);

            var builds = ((CommandManager)host.Engine.CommandManager).Executed.Where(x => x.Item1 == new Guid("414200ce-c35b-4217-93a1-2d86f73732b0"));
            // Only commands with this GUID are counted. Their first argument is "0" for the Device
            // host and "4" for BcsAutomationSettings, one execution per call, in call order.
            Assert.Equal(new[] { "0", "4" }, builds.Select(x => x.Item2[0]));
        }

        [Fact]
        public void ScanNetwork_CompletesOnTheGatewayThread()
        {
            var host = new CodesysHost();
            // Registers one gateway with a single target, so the scan has something to find.
            var gateway = (Gateway)host.Online.AddGateway("Gateway", Guid.NewGuid(), Guid.Empty, null);
            gateway.Targets.Add(new TargetDescription("PLC", "127.0.0.1", "Vendor"));

            host.Service.ScanNetwork();

            // Polls for up to ten seconds for the gateway to disconnect. SpinUntil returns false
            // on timeout, and the assertion then fails.
            Assert.True(SpinWait(() => !gateway.IsConnected));
        }

        /// <summary>
        /// connector is an index into the device's connectors; id is a parameter id in that
        /// connector's host parameter set.
        /// </summary>
        private static IParameter Parameter(CodesysHost host, string device, int connector, long id)
        {
            return host.Object<DeviceObject>(device).Connectors[connector].HostParameterSet.GetParameter(id);
        }

        private static string Dut(CodesysHost host, string name)
        {
            // Reads the declaration text from the data type's interface.
            return host.Object<DUTObject>(name).Interface.TextDocument.Text;
        }

        private static bool SpinWait(Func<bool> condition)
        {
            return System.Threading.SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(10));
        }
    }
}
