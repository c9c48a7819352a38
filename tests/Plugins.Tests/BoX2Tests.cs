/*
 * Tests the BoX2 plug-in with Fake services and a real FileService. The context provider turns
 * relative DevDesc paths into absolute ones and adds a menu item bound to its config-file command.
 * The generator writes indented JSON named after the serial number. The importer forwards its
 * completion check to the Ix importer. IsInItsAssembly also checks that a pack URI names a real
 * WPF resource.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading.Tasks;
using BoX2DeviceTypePlugin.Api.JsonModels;
using Cinch;
using Ix.Tests;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.BoX2DeviceTypePlugin;
using TelriRa.BoX2DeviceTypePlugin.Api;
using TelriRa.BoX2DeviceTypePlugin.Commands;
using TelriRa.BoX2DeviceTypePlugin.Import;
using TelriRa.BoX2DeviceTypePlugin.JsonConfig;
using TelriRa.CommonSystemServices.IO;
using TelriRa.IxDeviceTypePlugin.Api.Import;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The BoX2 plug-in's device context, configuration file and import. Creating a BoX2 and building its configuration
    /// model run on its portal object, which Mono cannot load (WPF brush).
    /// </summary>
    public class BoX2Tests
    {
        [Fact]
        public void DeviceContextMakesDevDescPathsAbsoluteAndAddsTheConfigFileMenuWithItsCommand()
        {
            // The resource fake prefixes "/devices/" to its first argument, standing in for the
            // resolved device folder.
            var resources = new Fake<IDeviceResourceService>(call => "/devices/" + call.Args[0]);
            var provider = new BoX2DeviceInformationContextProvider(resources.Object, null, null, new Fake<IBoX2JsonConfigGeneratorService>().Object);
            var device = new BoX2Device { RelativeDevDescFiles = { new DevDescFile { Path = "box2.devdesc.xml" } } };

            provider.AddContextualInformation(device);

            Assert.Equal("/devices/box2.devdesc.xml", Assert.Single(device.AbsoluteDevDescFiles).Path);
            // The single menu item's Command must name one command, and that command must be a
            // BoX2GenerateConfigFileCommand.
            Assert.IsType<BoX2GenerateConfigFileCommand>(device.Commands.Single(c => c.Name == Assert.Single(device.MenuItems).Command));
            Assert.True(IsInItsAssembly(device.CatalogImageUri));
        }

        [Fact]
        public async Task WritesTheConfigurationIndentedToAFileNamedAfterTheSerialNumber()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var messages = new Fake<IMessageBoxService>();
            var model = new BoX2JsonConfigModel
            {
                SerialNumber = "S1",
                Commands = new[] { "ETH1", "ETH2" }.Select(port => new BoX2JsonCommandModel { Enabled = true, Command = port + "/IpAssignmentMethod", Entry = new[] { "DHCP" }.ToList() }).ToList()
            };

            // Uses the real FileService, so the file is actually written to the temporary folder.
            await new BoX2JsonConfigGeneratorService(messages.Object, new FileService()).SerializeJsonConfigToFile(model, folder);

            // The file name is "BoX2ConfigSet_" + serial number + ".json". Lines are trimmed
            // because indentation varies.
            var lines = File.ReadAllLines(Path.Combine(folder, "BoX2ConfigSet_S1.json")).Select(l => l.Trim()).ToList();
            // A property on its own line shows the output is indented, and "ETH2" shows both
            // commands were written.
            Assert.Contains("\"Command\": \"ETH2/IpAssignmentMethod\",", lines);
            Assert.Contains("\"SerialNumber\": \"S1\"", lines);
            // No message box call was made, so writing raised no error.
            Assert.Empty(messages.Calls);
        }

        [Fact]
        public void ImportIsDoneOnceTheIxImporterFindsTheProjectInTheProjectFolder()
        {
            var ix = new Fake<IIxExternalProjectImporter>(call => true);

            // The result is exactly what the Ix importer answers, here true.
            Assert.True(new BoX2ProjectImporter(ix.Object).AllProjectsGenerated(null));
            // One call with a null argument is logged as the method name plus a trailing space.
            Assert.Equal("AllProjectsGenerated ", Assert.Single(ix.Calls));
        }

        /// <summary>
        /// Whether the image that a pack URI (".../Assembly;component/path") names is a resource of that assembly.
        /// </summary>
        internal static bool IsInItsAssembly(string uri)
        {
            // Throws if ";component/" is missing, because Substring is then given a length of -1.
            var component = uri.IndexOf(";component/");
            // The assembly name is the last segment before the marker:
            // "/X.Y;component/Images/a.png" gives "X.Y".
            var assembly = uri.Substring(0, component).Split('/').Last();
            // WPF stores keys in "<assembly>.g.resources" in lower case, so "Images/a.png" is
            // looked up as "images/a.png".
            var path = uri.Substring(component + ";component/".Length).ToLowerInvariant();
            using (var reader = new ResourceReader(Assembly.Load(assembly).GetManifestResourceStream(assembly + ".g.resources")))
            {
                // Requires an exact key match; a folder prefix alone does not count.
                return reader.Cast<DictionaryEntry>().Any(e => (string)e.Key == path);
            }
        }
    }
}
