/*
 * Contract for turning package info into a package archive. A package can be built from a prepared
 * model or from a source directory, returning the archive path or null. An archive can also be
 * unpacked into a folder.
 */
using System.Threading.Tasks;
using TelriRa.PackageBuilder.PackageModel;

namespace TelriRa.PackageBuilder.PackageBuilder
{
    public interface IPackageBuilder
    {
        Task<string> Build(PortalPackage package, string packageFileExtension, string packageOutputDir, string wixToolPath = "");
        Task<string> BuildPackageFromDirectory(string sourceDir, string pluginSourceDir, string packageOutputDir, string packageInfoFile,
            string packageFileExtension, string disclaimer, string wixToolPath);
        string ExtractPackage(string packageFilePath);
    }
}
