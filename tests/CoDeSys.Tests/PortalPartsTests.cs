/*
 * Tests parts of the PLC device plug-in that run without the PLC tool itself: channel
 * configuration, device-description parsing, profile listing, project import, script undo,
 * variable expansion, the device editor's file list and inflating. Each test builds the object
 * under test directly and feeds it either interface objects whose members answer values set with
 * On, or real files in a temporary folder. The folder's path is unique to each test instance, and
 * only the tests that touch disk create it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.CoDeSysDeviceTypePlugin;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.CoDeSysDeviceTypePlugin.Connections;
using TelriRa.CoDeSysDeviceTypePlugin.DeviceEditor.Private;
using TelriRa.CoDeSysDeviceTypePlugin.Import;
using TelriRa.CoDeSysDeviceTypePlugin.Profiles;
using TelriRa.CoDeSysDeviceTypePlugin.Script;
using TelriRa.CoDeSysPlugin.Contract;
using TelriRa.CoDeSysPlugin.Contract.Connection;
using TelriRa.CommonSystemServices.IO;
using Xunit;

namespace CoDeSys.Tests
{
    /// <summary>
    /// The parts of the CODESYS plug-in that work without CODESYS: channel configuration, device descriptions, profiles,
    /// import, scripts, templates and the device editor.
    /// </summary>
    public class PortalPartsTests
    {
        /// <summary>
        /// A new GUID for each instance keeps tests that write files from sharing a folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "codesys-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// One input entry holding inputBits one-bit members named b0, b1 and so on.
        /// </summary>
        private static Slot Slot(int inputBits) => new Slot
        {
            StructDefinition = new SlotStructDefinition
            {
                StructEntries = { new SlotStructEntry { IsInput = true, StructEntries = Enumerable.Range(0, inputBits).Select(i => new SlotStructEntry { Name = "b" + i, BitLen = 1 }).ToList() } }
            }
        };

        [Fact]
        public void ModbusChannelReadsWholeBytesOfEachSlotAsInputRegisters()
        {
            // The 3-bit and 9-bit slots take one and two whole bytes; the single channel expected
            // for both starts at the configured offset 2, has a read length of 2 and has nothing
            // to write.
            var dto = new ModbusTcpMasterConnectionDto { ReadOffset = 2, Slots = { Slot(3), Slot(9) } };

            var channel = Assert.Single(new ModbusChannelConfigurationProvider().GetChannelConfigurations(dto));

            Assert.Equal((2, 2, 0, 4), (channel.ReadOffset, channel.ReadLength, channel.WriteLength, channel.AccessType));
        }

        [Fact]
        public void ReadsTypeIdAndVersionOfADeviceDescription()
        {
            // The elements must use this schema namespace for the parser to find them.
            XNamespace ns = "http://www.3s-software.com/schemas/DeviceDescription-1.0.xsd";
            var document = new XDocument(new XElement(ns + "DeviceDescription", new XElement(ns + "Device", new XElement(ns + "DeviceIdentification",
                new XElement(ns + "Type", 4096), new XElement(ns + "Id", "0000 0001"), new XElement(ns + "Version", "3.5.16.0")))));
            // Every GetXDocument call returns this document, so the path given below only reaches
            // that call.
            var files = new Fake<IFileService>().On("GetXDocument", document);

            var info = new CoDeSysDevDescFileService(files.Object).GetDeviceInfo("plc.devdesc.xml");

            Assert.Equal((4096, "0000 0001", "3.5.16.0"), (info.Type, info.Id, info.Version));
        }

        [Fact]
        public void ListsProfilesWithoutTemporaryOnesAndPrefersCodesys()
        {
            Directory.CreateDirectory(Path.Combine(folder, "Profiles"));
            // The profiles are empty files in a Profiles folder beside the executable path; only
            // their names matter.
            foreach (var name in new[] { "Other", "CODESYS", "CODESYS_tmp" })
            {
                File.WriteAllText(Path.Combine(folder, "Profiles", name + ".profile"), "");
            }
            var service = new CodesysProfileService();
            var codesys = Path.Combine(folder, "CODESYS.exe");

            // The "_tmp" profile is left out, and the list is sorted because the service's order
            // is not checked.
            Assert.Equal(new[] { "CODESYS", "Other" }, service.GetProfiles(codesys).OrderBy(p => p));
            Assert.Equal("CODESYS", service.GetDefaultProfile(codesys));
        }

        [Fact]
        public void ImportsOnlyCodesysProjects()
        {
            var importer = new CoDeSysProjectImporter(new Fake<IFileService>().Object, new Fake<IProjectPropertiesService>().Object);

            // The extension decides: ".project" can be imported, ".projectarchive" cannot, and a
            // name with no extension throws ArgumentException.
            Assert.True(importer.CanImport("plc.project"));
            Assert.False(importer.CanImport("plc.projectarchive"));
            Assert.Throws<ArgumentException>(() => importer.CanImport("plc"));
        }

        [Fact]
        public void UndoingAScriptRemovesTheVariableItAdded()
        {
            var codesys = new Fake<IPortalApplicationService>();
            // "get_Service" is the compiled name of the Service property's getter.
            var channel = new Fake<IPluginCommunicationChannel>().On("get_Service", codesys.Object);
            var plugin = new Fake<IPluginService>().On("GetOpenPluginCommunicationChannel", channel.Object);
            // The script reaches the application object through the plug-in's open communication
            // channel.
            var script = new CoDeSysScriptObject(plugin.Object, null, null, null) { ScriptContext = new Fake<ICoDeSysBuildable>().On("get_IsBuilding", true).Object };

            script.AddGlobalVariable("GVL", "x", "INT", "");
            // Undoing replays the recorded actions in reverse, turning the added variable into a
            // removal.
            script.UndoScriptActions(script.ScriptActions.ToList());

            // Each call is recorded as Name(args); the empty comment argument leaves a trailing
            // comma.
            Assert.Equal(new[] { "AddGlobalVariable(GVL,x,INT,)", "RemoveGlobalVariable(GVL,x)" }, codesys.Calls);
        }

        [Fact]
        public void ExpandsTheApplicationFileOfTheProject()
        {
            var project = new Fake<IProjectPropertiesService>().On("get_ProjectPath", folder);
            var buildable = new Fake<ICoDeSysBuildable>().On("get_FilePath", Path.Combine("plc", "plc.project"));

            // The placeholder becomes the project folder joined with the buildable's relative file
            // path.
            var text = new CoDeSysStringVariableProvider(project.Object).ExpandVariables("open {{ ApplicationFilePath }}", buildable.Object);

            Assert.Equal("open " + Path.Combine(folder, "plc", "plc.project"), text);
        }

        [Fact]
        public void DeletingADeviceDescriptionTakesItOutOfTheDevice()
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "io.devdesc.xml");
            File.WriteAllText(path, "");
            var devDescFiles = new List<DevDescFile> { new DevDescFile { Path = path } };
            // The device hands out this list itself, so the deletion is visible in devDescFiles.
            var device = new Fake<ICoDeSysDevice>().On("get_AbsoluteDevDescFiles", devDescFiles)
                .On("get_AbsoluteCodesysArchiveFiles", new List<CodesysArchiveFile>()).On("get_AbsoluteCodesysLibraryFiles", new List<CodesysLibraryFile>());
            var editor = new CoDeSysDeviceEditorFilesPartViewModel(device.Object, new Fake<IDeviceResourceService>().Object, new Fake<IFileService>().Object, null, 30);

            ((ProjectFileViewModel)editor.ProjectFiles.Single()).DeleteCommand.Execute(null);

            Assert.Empty(devDescFiles);
            Assert.Empty(editor.ProjectFiles);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void AStoredBlockIsInflatedWholeFromAStreamThatHandsOutOneByteAtATime()
        {
            var data = System.Text.Encoding.ASCII.GetBytes("CODESYS");
            var output = new MemoryStream();

            // A few header bytes come before the raw data, and the stream hands out one byte per
            // read, so the inflater has to keep reading until the whole block has arrived.
            InflateUtil.Inflate(new OneByteAtATime(new byte[] { 0x03, (byte)(data.Length ^ 0x0C), 0x3D }.Concat(data).ToArray()), output);

            Assert.Equal(data, output.ToArray());
        }

        private sealed class OneByteAtATime : MemoryStream
        {
            public OneByteAtATime(byte[] buffer) : base(buffer) { }

            /// <summary>
            /// Each read is capped at one byte; a request for zero bytes still returns 0.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, Math.Min(count, 1));
        }
    }
}
