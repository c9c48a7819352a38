/*
 * Tests the package builder, composed by MEF from its own assembly plus the common services. The
 * process service is replaced by FakeBuildBat, so no WiX build runs. Each test instance works
 * under its own temporary root, which holds a generated device directory, output and extracted
 * packages, and is deleted in Dispose. The console-program tests start the builder's executable as
 * a real child process and check its exit code and standard error.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using TelriRa.CommonSystemServices.IO;
using TelriRa.PackageBuilder.Package;
using TelriRa.PackageBuilder.PackageBuilder;
using TelriRa.PackageBuilder.PackageModel;
using TelriRa.PackageBuilder.Serialization;
using Xunit;

namespace PackageBuilder.Tests
{
    public class PackageBuilderTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets a fresh random root.
        /// </summary>
        private readonly string m_Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public void Dispose()
        {
            // A test may never create the root, so it is only deleted when present.
            if (Directory.Exists(m_Root))
            {
                Directory.Delete(m_Root, true);
            }
        }

        [Fact]
        public async Task BuildsThePackageOfADeviceDirectory()
        {
            string deviceDir = MakeDeviceDirectory();
            var build = new FakeBuildBat();
            IPackageBuilder builder = Compose(build).GetExportedValue<IPackageBuilderProvider>().Provide();

            // The device directory's parent, m_Root/Devices, is passed as the directory to build
            // from, with the packageinfo inside BoX2.
            string package = await builder.BuildPackageFromDirectory(Path.GetDirectoryName(deviceDir), "", Path.Combine(m_Root, "out"),
                Path.Combine(deviceDir, "BoX2.packageinfo"), ".package", "Licence terms", "wix");

            Assert.Equal(Path.Combine(m_Root, "out", "BoX2_2.1.0.0.package"), package);
            // The device file that the build reads has the licence text inserted as an XML comment
            // right after the declaration.
            Assert.StartsWith("<?xml version=\"1.0\"?>\n<!--\nLicence terms\n-->", build.DeviceFile);
            using (ZipArchive zip = ZipFile.OpenRead(package))
            {
                // Only the renamed packageinfo (name and version with no separator) and the MSI
                // from the fake build end up in the archive.
                Assert.Equal(new[] { "BoX22.1.0.0.packageinfo", "PackageSetup.msi" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
                XDocument info = XDocument.Load(zip.GetEntry("BoX22.1.0.0.packageinfo").Open());
                // Each readable .device gives "Name|Version". BoX2 Lite's version 1.5 comes from
                // its relative Include, and Broken.device gives no entry.
                Assert.Equal(new[] { "BoX2 Lite|1.5", "BoX2|2.1" }, info.Descendants("DeviceId").Select(d => d.Value).OrderBy(d => d));
            }
        }

        [Fact]
        public void ExtractsAPackageBesideIt()
        {
            string content = Directory.CreateDirectory(Path.Combine(m_Root, "content")).FullName;
            File.WriteAllText(Path.Combine(content, "a.packageinfo"), "info");
            string package = Path.Combine(m_Root, "P_1.package");
            ZipFile.CreateFromDirectory(content, package);

            string extracted = Compose(new FakeBuildBat()).GetExportedValue<IPackageBuilderProvider>().Provide().ExtractPackage(package);

            // The package is extracted beside itself into a folder named after the file with "."
            // replaced by "_": "P_1.package" becomes "P_1_package".
            Assert.Equal("info", File.ReadAllText(Path.Combine(m_Root, "P_1_package", "a.packageinfo")));
            Assert.Equal(Path.Combine(m_Root, "P_1_package"), extracted);
        }

        [Fact]
        public void SerializerCacheKeepsSerializersWithExtraTypesApart()
        {
            CompositionContainer container = Compose(new FakeBuildBat());
            var serializer = container.GetExportedValue<ISerializationService>();
            // The plain service serializes PortalPackage first, so a serializer for that type
            // exists before the extra-types service is asked.
            serializer.Serialize(new MemoryStream(), new PortalPackage());
            var stream = new MemoryStream();

            container.GetExportedValue<IExtraTypesImportingSerializationService>()
                .Serialize(stream, new PortalPackage { Parts = { new MsiPackagePart { MsiFileName = "a.msi" } } });

            // Rewound so that deserializing reads what was just written.
            stream.Position = 0;
            var copy = container.GetExportedValue<IExtraTypesImportingSerializationService>().Deserialize<PortalPackage>(stream);
            // The round trip keeps the derived MsiPackagePart and its file name only if the
            // extra-types serializer is not the one cached above.
            Assert.Equal("a.msi", Assert.IsType<MsiPackagePart>(Assert.Single(copy.Parts)).MsiFileName);
        }

        [Fact]
        public void SigningReportsAMissingCertificateOrSignTool()
        {
            var signer = Compose(new FakeBuildBat()).GetExportedValue<ISignService>();
            // none.pfx is never created, so the certificate path check fails first.
            signer.Initialize(m_Root, Path.Combine(m_Root, "none.pfx"), "secret");
            // Sign returns a success flag and a message.
            Assert.Equal((false, "Package was not signed. Invalid CertificatePath."), signer.Sign("", "p.msi"));

            // CreateDirectory also returns an existing directory, and it ensures the root exists
            // before the certificate is written.
            string certificate = Path.Combine(Directory.CreateDirectory(m_Root).FullName, "cert.pfx");
            // An empty file passes the certificate path check, so signing fails at the next step,
            // the tool lookup.
            File.WriteAllText(certificate, "");
            signer.Initialize(m_Root, certificate, "secret");
            // SignTool is looked for as signtool.exe in the directory given as the first
            // Initialize argument.
            Assert.Equal((false, $"Failed to sign package: SignTool not found at {Path.Combine(m_Root, "signtool.exe")}."), signer.Sign("", "p.msi"));
        }

        [Fact]
        public void ConsoleProgramStopsWhereWindowsToolsAreNeeded()
        {
            string deviceDir = MakeDeviceDirectory();

            // Without --wix, the program fails on the WiX lookup, exits with 1 and writes the
            // reason to standard error.
            Assert.Equal((1, true), Run(deviceDir, "Could not find any installed instance of WiX Toolset"));
            // With --wix pointing at the root, the WiX lookup passes, and it stops later at a step
            // that needs Windows tools.
            Assert.Equal((1, true), Run(deviceDir, "Stopped at a step that needs Windows tools", "--wix=" + m_Root));
        }

        [Fact]
        public void ConsoleProgramReportsAMissingDirectoryAndAMalformedPackageInfo()
        {
            string deviceDir = MakeDeviceDirectory();
            // An unclosed root element makes the packageinfo unreadable.
            File.WriteAllText(Path.Combine(deviceDir, "BoX2.packageinfo"), "<PortalPackage>");

            // A device directory that does not exist is reported before anything is read.
            Assert.Equal((1, true), Run(Path.Combine(m_Root, "None"), "does not exist"));
            Assert.Equal((1, true), Run(deviceDir, "BoX2.packageinfo could not be read"));
        }

        /// <summary>
        /// Returns the exit code and whether standard error contains the expected text.
        /// </summary>
        private (int, bool) Run(string deviceDir, string expectedError, string option = "")
        {
            // The builder's own assembly is started as the executable.
            string program = typeof(TelriRa.PackageBuilder.Program).Assembly.Location;
            // Paths are quoted so that roots containing spaces stay single arguments.
            var startInfo = new ProcessStartInfo(program, $"\"{deviceDir}\" \"{Path.Combine(m_Root, "out")}\" {option}")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            // TMPDIR is where Path.GetTempPath points on Unix, so temporary files the program
            // creates land under the root and are removed by Dispose.
            startInfo.EnvironmentVariables["TMPDIR"] = m_Root;
            using (Process process = Process.Start(startInfo))
            {
                // Standard error is read to its end before WaitForExit, so a full pipe buffer
                // cannot block the child and the wait together.
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (process.ExitCode, errors.Contains(expectedError));
            }
        }

        /// <summary>
        /// Creates m_Root/Devices/BoX2 with a packageinfo holding one ExePackagePart, two valid
        /// .device files, an include file, and one file that is not XML.
        /// </summary>
        private string MakeDeviceDirectory()
        {
            // Creating "Lite" creates "BoX2" too, and Parent gives the BoX2 folder that is
            // returned.
            string dir = Directory.CreateDirectory(Path.Combine(m_Root, "Devices", "BoX2", "Lite")).Parent.FullName;
            File.WriteAllText(Path.Combine(dir, "BoX2.packageinfo"), "<PortalPackage xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance'>" +
                "<Id>6f1c2b3a-0d4e-4f5a-9b8c-7d6e5f4a3b2c</Id><Version>2.1.0.0</Version><Name>BoX2</Name>" +
                "<Parts><PackagePart xsi:type='ExePackagePart'><FileName>setup.exe</FileName></PackagePart></Parts></PortalPackage>");
            File.WriteAllText(Path.Combine(dir, "BoX2.device"), "<?xml version=\"1.0\"?>\n<BoX2Device><Name>BoX2</Name><Version>2.1</Version></BoX2Device>");
            // Lite.device has no Version of its own and takes it from ../Base.include.
            File.WriteAllText(Path.Combine(dir, "Lite", "Lite.device"), "<?xml version=\"1.0\"?><Device><Name>BoX2 Lite</Name><Include path='../Base.include' /></Device>");
            File.WriteAllText(Path.Combine(dir, "Base.include"), "<Include><Version>1.5</Version></Include>");
            // Not XML, so a build has to pass over it without listing it.
            File.WriteAllText(Path.Combine(dir, "Broken.device"), "no device");
            return dir;
        }

        private static CompositionContainer Compose(IProcessService processService)
        {
            // Drops every part that exports IProcessService, so the fake composed below is the
            // only export of that contract.
            var services = new AssemblyCatalog(typeof(IFileService).Assembly)
                .Filter(part => part.ExportDefinitions.All(e => e.ContractName != typeof(IProcessService).FullName));
            var container = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(IPackageBuilderProvider).Assembly), services));
            // The parameter's static type is IProcessService, so the fake is registered under that
            // contract.
            container.ComposeExportedValue(processService);
            return container;
        }

        /// <summary>Runs build.bat as WiX would: reads the prepared device file and writes bin/Debug/PackageSetup.msi.</summary>
        private sealed class FakeBuildBat : IProcessService, IProcess
        {
            public string DeviceFile { get; private set; }
            public int Id => 0;
            public string ProcessName => "build.bat";
            public bool HasExited => true;
            public int ExitCode => 0;

            public IProcess Start(ProcessStartInfo startInfo)
            {
                // Reads BoX2.device through "../Devices" from the working directory, so it sees
                // the file as the builder prepared it, licence included.
                DeviceFile = File.ReadAllText(Path.Combine(startInfo.WorkingDirectory, "..", "Devices", "BoX2", "BoX2.device"));
                string output = Directory.CreateDirectory(Path.Combine(startInfo.WorkingDirectory, "bin", "Debug")).FullName;
                File.WriteAllText(Path.Combine(output, "PackageSetup.msi"), "msi");
                // Returns itself as a process that has already exited with code 0.
                return this;
            }

            public void BringToFront() { }
            public void CloseMainWindow() { }
            public void Kill() { }
            public void WaitForExit() { }
            public void Dispose() { }
        }
    }
}
