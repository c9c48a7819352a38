/*
 * Checks that the SoftMotion context provider turns relative device-description, project-archive
 * and library paths into absolute ones, and that the SoftControl importer hands work to the
 * CoDeSys importer. Each test builds Ix.Tests fakes whose handler lambda answers every call, then
 * reads the calls the fake recorded.
 */
using System.Threading.Tasks;
using Ix.Tests;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Import;
using TelriRa.IxDeviceTypePlugin.Api.Import;
using TelriRa.SoftControlDeviceTypePlugin;
using TelriRa.SoftControlDeviceTypePlugin.Api;
using TelriRa.SoftControlDeviceTypePlugin.Import;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The SoftControl / SoftMotion device context and import. Creating the object, drawing its connections and their
    /// HMI/PLC split run on portal objects, which Mono cannot load (WPF brush).
    /// </summary>
    public class SoftControlTests
    {
        [Fact]
        public void SoftMotionContextMakesDevDescArchiveAndLibraryPathsAbsolute()
        {
            // The resource fake answers each call by putting "/devices/" before its first
            // argument, so "sx.library" comes back as "/devices/sx.library".
            var resources = new Fake<IDeviceResourceService>(call => "/devices/" + call.Args[0]);
            var provider = new SoftMotionDeviceInformationContextProvider(resources.Object, null, null);
            var device = new SoftMotionDevice
            {
                RelativeDevDescFiles = { new DevDescFile { Path = "sx.devdesc.xml" } },
                RelativeCodesysArchiveFiles = { new CodesysArchiveFile { Path = "sx.projectarchive" } },
                RelativeCodesysLibraryFiles = { new CodesysLibraryFile { Name = "SxLib", Path = "sx.library" } }
            };

            provider.AddContextualInformation(device);

            Assert.Equal("/devices/sx.devdesc.xml", Assert.Single(device.AbsoluteDevDescFiles).Path);
            Assert.Equal("/devices/sx.projectarchive", Assert.Single(device.AbsoluteCodesysArchiveFiles).Path);
            // The library entry keeps its name; only its path becomes absolute.
            Assert.Equal(("SxLib", "/devices/sx.library"), (Assert.Single(device.AbsoluteCodesysLibraryFiles).Name, device.AbsoluteCodesysLibraryFiles[0].Path));
            Assert.True(BoX2Tests.IsInItsAssembly(device.CatalogImageUri));
        }

        [Fact]
        public async Task ACodesysProjectIsImportedByTheCodesysImporter()
        {
            // The ix importer declines with CanImport false and returns null from anything else,
            // while the CoDeSys importer accepts and returns a completed task.
            var ix = new Fake<IIxExternalProjectImporter>(call => call.MethodName == "CanImport" ? (object)false : null);
            var codesys = new Fake<ICoDeSysProjectImporter>(call => call.MethodName == "CanImport" ? true : (object)Task.CompletedTask);

            await new SoftControlProjectImporter(ix.Object, codesys.Object).ImportAsync(null, "plc.project");

            // The CoDeSys importer is asked first and then imports; the empty slot between the two
            // spaces is the null first argument passed on to ImportAsync.
            Assert.Equal(new[] { "CanImport plc.project", "ImportAsync  plc.project" }, codesys.Calls);
        }

        [Fact]
        public void ImportIsDoneOnceBothImportersFindTheirProjectsInTheProjectFolder()
        {
            var ix = new Fake<IIxExternalProjectImporter>(call => true);
            var codesys = new Fake<ICoDeSysProjectImporter>(call => false);

            // The ix fake answers true to every call and the CoDeSys fake answers false, so the
            // false result shows that one importer reporting false is enough; the CoDeSys importer
            // is asked exactly once.
            Assert.False(new SoftControlProjectImporter(ix.Object, codesys.Object).AllProjectsGenerated(null));
            Assert.Equal(new[] { "AllProjectsGenerated " }, codesys.Calls);
        }
    }
}
