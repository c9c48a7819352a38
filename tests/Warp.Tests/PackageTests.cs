/*
 * Tests PackageService and DeviceInformationService against fakes. Each test uses its own
 * temporary folder as the resource path, and the service keeps its installed packages under a
 * Packages folder inside it. The serialization fake never parses files: Deserialize looks up a
 * factory in packageInfos by file name, and Serialize writes a small file, so a package written by
 * one service can be found on disk by the next. The fixed global ServiceLocator is replaced in the
 * constructor, and the "ServiceLocator" collection keeps these tests from running in parallel with
 * other tests in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cinch;
using Microsoft.Practices.ServiceLocation;
using TelriRa.AutomationPortal.Api.BusyLockService;
using TelriRa.AutomationPortal.Api.Commands;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.AutomationPortal.Packages;
using TelriRa.AutomationPortal.Packages.Models;
using TelriRa.AutomationPortal.Ribbon;
using TelriRa.CommonSystemServices.Registry;
using TelriRa.PackageBuilder.Package;
using Xunit;
using ApiLogger = TelriRa.AutomationPortal.Api.Logging.ILoggerFacade;

namespace Warp.Tests
{
    /// <summary>Installed packages, install from file, uninstall, latest device versions.</summary>
    [Collection("ServiceLocator")]
    public class PackageTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh, uniquely named
        /// folder, which Dispose deletes with all its contents.
        /// </summary>
        private readonly string resources = Path.Combine(Path.GetTempPath(), "warp-shellb-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The key is only the file name, so the Deserialize fake ignores the folder. A
        /// .packageinfo file with no factory makes the dictionary lookup throw.
        /// </summary>
        private readonly Dictionary<string, Func<PortalPackageModel>> packageInfos = new Dictionary<string, Func<PortalPackageModel>>();
        private readonly Fake<IMessageBoxService> messageBox = new Fake<IMessageBoxService>();
        /// <summary>
        /// Only "Unknown-1.0" is reported as missing, so a package listing that device id has an
        /// unknown device, while every other device id exists.
        /// </summary>
        private readonly Fake<IDeviceService> devices = new Fake<IDeviceService>().On("Exists", args => (string)args[0] != "Unknown-1.0");

        public PackageTests()
        {
            // Install has an empty body. Calling it runs the static constructor that registers the
            // assembly resolver, and that has to happen before CreateService first touches
            // PackageService.
            NoWpfBindings.Install();
            // Every test gets a locator fake with no handlers, so any lookup through it answers
            // with Empty's default, which is null for a service.
            ServiceLocator.SetLocatorProvider(() => new Fake<IServiceLocator>().Object);
        }

        public void Dispose()
        {
            if (Directory.Exists(resources))
            {
                Directory.Delete(resources, true);
            }
        }

        /// <summary>
        /// Each entry records whether setup.msi was already in PackageFilesDirectory when Install
        /// ran, so "Install True" shows that the package's files were extracted before its parts
        /// ran.
        /// </summary>
        private sealed class RecordingPart : PackagePart
        {
            public readonly List<string> Calls = new List<string>();

            public override bool Install()
            {
                Calls.Add("Install " + File.Exists(Path.Combine(PackageFilesDirectory, "setup.msi")));
                return true;
            }

            public override void UnInstall() => Calls.Add("UnInstall");
        }

        private PortalPackageModel Package(string name, RecordingPart part, params string[] deviceIds)
        {
            // The PimId is the name plus "-1.0", such as "Valve-1.0". That is the id passed to
            // UninstallPackageAsync and IsPackageInstalled.
            var package = new PortalPackageModel { Id = name, PimId = name + "-1.0", PimParentId = name, Name = name, Version = "1.0" };
            package.Parts.Add(part);
            package.DeviceIds.AddRange(deviceIds);
            return package;
        }

        private PackageService CreateService()
        {
            var serialization = new Fake<IExtraTypesImportingSerializationService>()
                .On("Deserialize", args => packageInfos[Path.GetFileName((string)args[0])]())
                .On("Serialize", args => { File.WriteAllText((string)args[0], "info"); return null; });
            // Every model is mapped to one StorePackage that copies its ids, name and version.
            var storePackages = new Fake<IStorePackagesService>().On("CreateStorePackages", args => ((IEnumerable<PortalPackageModel>)args[0])
                .Select(p => new StorePackage { Id = p.PimId, ParentId = p.PimParentId, Name = p.Name, Version = p.Version }).ToList());
            // The getter and method handlers keep the service's dependencies from returning null:
            // ResourcePath is the test folder, OpenPackageBrowser is a command fake, and
            // GetPropertyOrDefault returns its second argument, the default.
            return new PackageService(new Fake<IDeviceResourceService>().On("get_ResourcePath", _ => resources).Object,
                new Fake<IGlobalCommands>().On("get_OpenPackageBrowser", _ => new Fake<ICompositeCommand>().Object).Object, devices.Object,
                new Fake<IBackstageService>().Object, serialization.Object, storePackages.Object, new IExternalToolSettingsProvider[0],
                new Fake<IInstalledSoftwareService>().Object, new Fake<IUserSettings>().On("GetPropertyOrDefault", args => args[1]).Object,
                new Fake<IBusyLockService>().Object, new Fake<ApiLogger>().Object, messageBox.Object, new Fake<IProjectOperationsService>().Object);
        }

        [Fact]
        public async Task APackageInstalledFromAFileRunsItsPartsAndIsListedAtTheNextStart()
        {
            var source = Path.Combine(resources, "source");
            Directory.CreateDirectory(source);
            File.WriteAllText(Path.Combine(source, "Valve.packageinfo"), "info");
            File.WriteAllText(Path.Combine(source, "setup.msi"), "msi");
            var packageFile = Path.Combine(resources, "Valve_1.0.package");
            // ZipFile is loaded by its assembly-qualified name and called through reflection.
            // CreateFromDirectory(source, packageFile) places Valve.packageinfo and setup.msi at
            // the root of the archive.
            Type.GetType("System.IO.Compression.ZipFile, System.IO.Compression.FileSystem, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089")
                .GetMethod("CreateFromDirectory", new[] { typeof(string), typeof(string) }).Invoke(null, new object[] { source, packageFile });
            var part = new RecordingPart();
            packageInfos["Valve.packageinfo"] = () => Package("Valve", part, "Valve-1.0");
            packageInfos["Unknown.packageinfo"] = () => Package("Unknown", new RecordingPart(), "Unknown-1.0");

            var installed = await CreateService().InstallPackageAsync(packageFile);
            // The second packageinfo is written straight into the Packages folder after the
            // install. The next service therefore finds it at start, and its device "Unknown-1.0"
            // does not exist.
            File.WriteAllText(Path.Combine(resources, PackageService.PackagesFolderName, "Unknown.packageinfo"), "info");
            var next = CreateService();

            Assert.Equal(new[] { "Install True" }, part.Calls);
            Assert.Equal(Path.Combine(resources, "Packages", "Valve.packageinfo"), installed.FilePath);
            // The folder named after the package file, Valve_1.0, must no longer exist once the
            // install has finished.
            Assert.False(Directory.Exists(Path.Combine(resources, "Valve_1.0")));
            // The test never writes Code3D, so that entry comes from the service itself. Unknown
            // must be missing from both lists, and the warning asserted below must name it.
            Assert.Equal(new[] { "Code3D", "Valve" }, next.PortalPackages.Select(p => p.Name));
            Assert.Equal(new[] { "Code3D", "Valve" }, next.Packages.Select(p => p.Name));
            Assert.Contains(messageBox.Calls, c => c.Name == "ShowWarning" && ((string)c.Args[0]).Contains("Unknown"));
        }

        [Fact]
        public async Task UninstallingAPackageRunsItsPartsBackAndForgetsIt()
        {
            // The packageinfo file is written before the service is created, so Valve is already
            // installed when the service starts.
            Directory.CreateDirectory(Path.Combine(resources, "Packages"));
            File.WriteAllText(Path.Combine(resources, "Packages", "Valve.packageinfo"), "info");
            var part = new RecordingPart();
            packageInfos["Valve.packageinfo"] = () => Package("Valve", part, "Valve-1.0");
            var service = CreateService();

            await service.UninstallPackageAsync("Valve-1.0");

            Assert.Equal(new[] { "UnInstall" }, part.Calls);
            Assert.False(File.Exists(Path.Combine(resources, "Packages", "Valve.packageinfo")));
            Assert.False(service.IsPackageInstalled("Valve-1.0"));
            Assert.DoesNotContain(service.Packages, p => p.Name == "Valve");
            // After an uninstall the device list must be reloaded, and the devices fake records
            // the ReloadDevices call.
            Assert.Contains(devices.Calls, c => c.Name == "ReloadDevices");
        }

        [Fact]
        public void TheLatestVersionOfADeviceIsFoundByItsNameAmongThePackagedDevices()
        {
            var packages = new List<PortalPackageModel>
            {
                Package("Valve", new RecordingPart(), "Valve[V1.0]", "Valve[V2.0]"),
                Package("ValveController", new RecordingPart(), "ValveController[V3.0]"),
            };
            // The device is parsed from its id. For example, "ValveController[V3.0]" gives the
            // name "ValveController" (the text before '['), and splitting on 'V' gives "",
            // "alveController[" and "3.0]", whose last piece with ']' trimmed is "3.0".
            devices.On("Get", args => new Fake<IDevice>().On("get_Name", _ => ((string)args[0]).Split('[')[0])
                .On("get_Version", _ => ((string)args[0]).Split('V').Last().TrimEnd(']')).Object);
            // DeviceInformationService reads the packages through the PortalPackages getter, so it
            // sees the list built above.
            var service = new DeviceInformationService(devices.Object, new Fake<IPackageService>().On("get_PortalPackages", _ => packages).Object,
                new Fake<ApiLogger>().Object);

            // Valve has versions 1.0 and 2.0, and the higher one is expected.
            Assert.Equal(new Version(2, 0), service.GetLatestDeviceVersion("Valve"));
            Assert.Equal(new Version(3, 0), service.GetLatestDeviceVersion("ValveController"));
            // "Pump" matches no packaged device, so the result is null.
            Assert.Null(service.GetLatestDeviceVersion("Pump"));
        }
    }
}
