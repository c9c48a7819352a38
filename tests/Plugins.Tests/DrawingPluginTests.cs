using Ix.Tests;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.Common.Messages;
using TelriRa.DrawingPlugin;
using Xunit;

namespace Plugins.Tests
{
    /// <summary>
    /// The drawing plug-in's device context. Creating, formatting and saving a drawing run on its portal object, which Mono cannot load (WPF brush);
    /// the resource-dictionary service names WPF types too, so no fake of it is made here.
    /// </summary>
    public class DrawingPluginTests
    {
        [Fact]
        public void DeviceContextMakesTheImagePathAbsoluteAndNamesTheDefaultCatalogImage()
        {
            // The fake prefixes "/devices/" to the path it is given.
            var resources = new Fake<IDeviceResourceService>(call => "/devices/" + call.Args[0]);
            var provider = new DrawingDeviceInformationContextProvider(resources.Object, null, new Fake<IMessageService>().Object);
            var device = new DrawingDevice { RelativeDrawingImageUri = "Images/arrow.png" };

            provider.AddContextualInformation(device);

            Assert.Equal("/devices/Images/arrow.png", device.AbsoluteDrawingImageUri);
            // The catalog image stays a relative path; only the drawing image goes through the
            // resource service.
            Assert.Equal("Images/Default/Drawing.svg", device.CatalogImageUri);
        }
    }
}
