// Console program of the package builder: composes its MEF parts with TelriRa.CommonSystemServices and builds the
// package of the device directory given on the command line (the folder that holds its *.packageinfo file).
using System;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using TelriRa.CommonSystemServices.IO;
using TelriRa.PackageBuilder.Common;
using TelriRa.PackageBuilder.IO;
using TelriRa.PackageBuilder.PackageBuilder;
using TelriRa.PackageBuilder.Texts;

namespace TelriRa.PackageBuilder
{
    public static class Program
    {
        /// <summary>
        /// Returns 0 when a package was built, 1 on any handled failure and 2 when the argument
        /// count is wrong. Arguments starting with "--" are options; exactly two others must
        /// remain, the device and output directories.
        /// </summary>
        public static int Main(string[] args)
        {
            string[] paths = args.Where(a => !a.StartsWith("--", StringComparison.Ordinal)).ToArray();
            if (paths.Length != 2)
            {
                Console.Error.WriteLine("Usage: TelriRa.PackageBuilder.Console.exe <device directory> <output directory> [--plugins=<directory>] " +
                                        "[--wix=<WiX folder>] [--signtool=<signtool.exe> --cert=<certificate> --password=<password>]");
                return 2;
            }

            // The container composes exports from the package builder's assembly and the common
            // services' assembly, and disposing it at the end disposes the parts it created.
            using (var container = new CompositionContainer(new AggregateCatalog(
                       new AssemblyCatalog(typeof(IPackageBuilderProvider).Assembly), new AssemblyCatalog(typeof(IFileService).Assembly))))
            {
                var console = container.GetExportedValue<IFancyConsoleService>();
                console.Prefix = "  ";
                console.PrefixLine = new string('-', 60);
                console.PrefixLineColor = ConsoleColor.DarkGray;
                console.WriteLine($"{BrandTexts.Company} {BrandTexts.ProductName}", false, ConsoleColor.Cyan);

                // Trailing separators are cut so that GetDirectoryName below yields the parent,
                // e.g. a full path ending in devices/pump/ becomes .../devices/pump, whose parent
                // is .../devices.
                string deviceDir = Path.GetFullPath(paths[0]).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                if (!Directory.Exists(deviceDir))
                {
                    console.WriteErrorLine($"The device directory {deviceDir} does not exist.");
                    return 1;
                }

                // When several files match, the first one the file system returns is used.
                string packageInfoFile = Directory.GetFiles(deviceDir, "*" + PackageBuilderTexts.PackageInfoFileExtension).FirstOrDefault();
                if (packageInfoFile == null)
                {
                    console.WriteErrorLine($"No *{PackageBuilderTexts.PackageInfoFileExtension} file in {deviceDir}.");
                    return 1;
                }

                // Absent signing options arrive as empty strings, since Option never returns null.
                container.GetExportedValue<ISignService>().Initialize(Option(args, "signtool"), Option(args, "cert"), Option(args, "password"));
                // Only the two exception filters below are handled; any other exception leaves
                // Main unhandled.
                try
                {
                    // The build gets the device directory's parent, the plugins folder, the full
                    // output path, the package-info file, the extension and the disclaimer, and
                    // this thread blocks until the asynchronous build ends.
                    string package = container.GetExportedValue<IPackageBuilderProvider>().Provide()
                        .BuildPackageFromDirectory(Path.GetDirectoryName(deviceDir), Option(args, "plugins"), Path.GetFullPath(paths[1]), packageInfoFile,
                            ".package", BrandTexts.Disclaimer, Option(args, "wix"))
                        .GetAwaiter().GetResult();
                    // A null result counts as failure and nothing more is printed here.
                    if (package == null)
                    {
                        return 1;
                    }

                    console.WriteLine("Package built: " + package, ConsoleColor.Green);
                    return 0;
                }
                catch (Exception e) when (e is Win32Exception || e is DllNotFoundException)
                {
                    console.WriteErrorLine("Stopped at a step that needs Windows tools (WiX Toolset, signtool, msi.dll): " + e.Message);
                    return 1;
                }
                catch (SerializationException e)
                {
                    // GetBaseException gives the innermost exception, whose message names the
                    // actual reading problem.
                    console.WriteErrorLine($"{packageInfoFile} could not be read: {e.GetBaseException().Message}");
                    return 1;
                }
            }
        }

        /// <summary>
        /// Returns the text after "--name=" from the first argument that starts with it, matched
        /// case-sensitively. E.g. --wix=tools gives "tools", while --WIX=tools, a bare --wix or a
        /// missing option gives "".
        /// </summary>
        private static string Option(string[] args, string name)
        {
            string prefix = $"--{name}=";
            return args.Where(a => a.StartsWith(prefix, StringComparison.Ordinal)).Select(a => a.Substring(prefix.Length)).FirstOrDefault() ?? "";
        }
    }
}
