using Ix.Tests;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.ServoAmplifierDeviceTypePlugin;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The servo amplifier's device context. Its connection rule, EtherCAT DTO and CODESYS target run on portal objects,
    /// which Mono cannot load (WPF brush).
    /// </summary>
    public class ServoAmplifierTests
    {
        [Fact]
        public void DeviceContextMakesDevDescPathsAbsoluteAndNamesTheCatalogImageOfThePlugin()
        {
            var resources = new Fake<IDeviceResourceService>(call => "/devices/" + call.Args[0]);
            var provider = new ServoAmplifierDeviceInformationContextProvider(resources.Object, null, null);
            var device = new ServoAmplifierDevice();
            // One related device description is given, and exactly one absolute path is expected
            // back.
            device.RelativeDevDescFiles.Add(new DevDescFile { Path = "servo.devdesc.xml", IsRelated = true });

            provider.AddContextualInformation(device);

            Assert.Equal("/devices/servo.devdesc.xml", Assert.Single(device.AbsoluteDevDescFiles).Path);
            // The catalog image must be a resource of the assembly named in its pack URI.
            Assert.True(BoX2Tests.IsInItsAssembly(device.CatalogImageUri));
        }
    }
}
