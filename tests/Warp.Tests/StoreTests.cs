/*
 * Runs the store package list and the document explorer against a StoreServer started for each
 * test on a free loopback port. Its store and documents folders sit under a fresh temp directory,
 * which Dispose deletes. The constructor builds one StoreService whose user settings and
 * application settings both point at the server's base URI, and it installs a global service
 * locator built from a Fake. The Fake used here is configured through On with lambdas over the
 * call's arguments. AddToStore writes a package folder and zips it into the store folder as
 * name_version.package.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Cinch;
using Microsoft.Practices.ServiceLocation;
using Store.Server;
using TelriRa.AutomationPortal.Api.Bom;
using TelriRa.AutomationPortal.Api.BusyLockService;
using TelriRa.AutomationPortal.Api.Commands;
using TelriRa.AutomationPortal.Api.Devices;
using TelriRa.AutomationPortal.Api.Project;
using TelriRa.AutomationPortal.Api.Selection;
using TelriRa.AutomationPortal.Api.Serialization;
using TelriRa.AutomationPortal.Api.UserSettings;
using TelriRa.AutomationPortal.ApplicationSettings.Services;
using TelriRa.AutomationPortal.DocumentExplorer.Private;
using TelriRa.AutomationPortal.Packages;
using TelriRa.AutomationPortal.Packages.Models;
using TelriRa.AutomationPortal.Ribbon;
using TelriRa.Common.Messages;
using TelriRa.CommonSystemServices.Registry;
using Xunit;
using ApiLogger = TelriRa.AutomationPortal.Api.Logging.ILoggerFacade;

namespace Warp.Tests
{
    /// <summary>The store list and the document explorer read from the local store server.</summary>
    [Collection("ServiceLocator")]
    public sealed class StoreTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "warp-store-" + Guid.NewGuid().ToString("N"));
        private readonly StoreServer server;
        private readonly StoreService storeService;

        public StoreTests()
        {
            NoWpfBindings.Install();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The store folder receives package zips. The documents folder holds one subfolder per
            // device name, which is how the document test lays out its files.
            server = new StoreServer(port, Directory.CreateDirectory(Path.Combine(root, "store")).FullName, Directory.CreateDirectory(Path.Combine(root, "documents")).FullName);
            server.Start();
            storeService = new StoreService(
                new Fake<IUserSettings>().On("GetPropertyOrDefault", args => (string)args[0] == SettingsConstants.HomePage ? server.BaseUri.AbsoluteUri : args[1]).Object,
                new Fake<IApplicationSettingsService>().On("get_SmartStoreIntegrationLayerBaseUrl", _ => server.BaseUri.AbsoluteUri).Object);
            // This replaces the process-wide locator, which is why the class belongs to the
            // ServiceLocator collection, whose tests do not run in parallel with each other.
            ServiceLocator.SetLocatorProvider(() => new Fake<IServiceLocator>().Object);
        }

        public void Dispose()
        {
            // The server is disposed before the temp tree is deleted recursively.
            server.Dispose();
            Directory.Delete(root, true);
        }

        private void AddToStore(string name, string version)
        {
            // Each version gets its own content folder, named name plus version, and the whole
            // folder goes into the zip.
            var content = Directory.CreateDirectory(Path.Combine(root, name + version)).FullName;
            // PimId combines name and version, and PimParentId is the bare name, so all three
            // Valve zips share one parent.
            File.WriteAllText(Path.Combine(content, name + version + ".packageinfo"), "<PortalPackage xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>" +
                $"<PimId>{name}-{version}</PimId><PimParentId>{name}</PimParentId><Version>{version}</Version><Name>{name}</Name>" +
                "<Parts><PackagePart xsi:type='MsiPackagePart'><MsiFileName>PackageSetup.msi</MsiFileName></PackagePart></Parts></PortalPackage>");
            File.WriteAllText(Path.Combine(content, "PackageSetup.msi"), "msi");
            ZipFile.CreateFromDirectory(content, Path.Combine(root, "store", $"{name}_{version}.package"));
        }

        [Fact]
        public async Task ThePackageListOffersTheStoreVersionNewerThanTheInstalledOne()
        {
            AddToStore("Valve", "1.0");
            AddToStore("Valve", "2.0");
            AddToStore("Valve", "10.0");
            // ResourcePath answers the parent of the packages folder, so the package service finds
            // the installed info one level down.
            var resources = Directory.CreateDirectory(Path.Combine(root, "resources", PackageService.PackagesFolderName)).Parent.FullName;
            // The file's text does not matter, because the Deserialize lambda ignores its
            // arguments and always returns Valve 1.0.
            File.WriteAllText(Path.Combine(resources, PackageService.PackagesFolderName, "Valve.packageinfo"), "info");
            var storePackages = new StorePackagesService(storeService, new Fake<ApiLogger>().Object, new Fake<IMessageService>().Object);
            // Awaited so that the store list is loaded before PackageService reads it.
            await storePackages.StorePackages;

            var service = new PackageService(new Fake<IDeviceResourceService>().On("get_ResourcePath", _ => resources).Object,
                new Fake<IGlobalCommands>().On("get_OpenPackageBrowser", _ => new Fake<ICompositeCommand>().Object).Object, new Fake<IDeviceService>().Object,
                new Fake<IBackstageService>().Object,
                new Fake<IExtraTypesImportingSerializationService>().On("Deserialize", _ => new PortalPackageModel { PimId = "Valve-1.0", PimParentId = "Valve", Name = "Valve", Version = "1.0" }).Object,
                storePackages, new IExternalToolSettingsProvider[0], new Fake<IInstalledSoftwareService>().Object,
                new Fake<IUserSettings>().On("GetPropertyOrDefault", args => args[1]).Object, new Fake<IBusyLockService>().Object, new Fake<ApiLogger>().Object,
                new Fake<IMessageBoxService>().Object, new Fake<IProjectOperationsService>().Object);

            var valve = Assert.Single(service.Packages, p => p.Name == "Valve");
            // Versions must compare numerically: 10.0 beats 2.0, although "2.0" sorts after "10.0"
            // as text. The newest store version comes first, then the installed 1.0, and 2.0 is
            // not offered.
            Assert.Equal(new[] { ("10.0", false), ("1.0", true) }, valve.StorePackages.Select(s => (s.Version, s.IsInstalled)));
            Assert.True(valve.HasUpdate);
            // The single update found for Valve gives a count of one.
            Assert.Equal(1, service.PackagesWithUpdatesCount);
        }

        [Fact]
        public async Task TheDocumentExplorerReadsEveryPageOfADevicesDocuments()
        {
            var folder = Directory.CreateDirectory(Path.Combine(root, "documents", "BoX2 Lite")).FullName;
            // 2 × PageSize + 3 files fill two full pages and leave three on a third. Two-digit
            // numbers keep text order equal to numeric order while the count stays under 100.
            var names = Enumerable.Range(1, 2 * StoreServer.PageSize + 3).Select(i => $"Manual {i:00}").ToList();
            names.ForEach(name => File.WriteAllText(Path.Combine(folder, name + ".pdf"), name));
            // Another device's folder, whose name is a prefix of the tested one, must contribute
            // nothing.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(root, "documents", "BoX2")).FullName, "Datasheet.pdf"), "other device");
            var service = new DocumentService(new Fake<IGlobalSelectionService>().Object, new Fake<IBomService>().Object, new DocumentCache(null), storeService,
                new Fake<ApiLogger>().Object);
            // With On, getters are keyed by their full get_ name.
            service.SetDocumentContext(new Fake<IDevice>().On("get_Name", _ => "BoX2 Lite").Object);

            var documents = await service.UpdateAsync();

            // Every page must be read, with the names in file order and nothing missing or added.
            Assert.Equal(names, documents.Select(d => d.Name));
            Assert.All(documents, d => Assert.Equal("PDF", d.DocType));
        }
    }
}
