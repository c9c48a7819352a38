/*
 * Hands out package builder instances through its single Provide method.
 */
namespace TelriRa.PackageBuilder.PackageBuilder
{
    public interface IPackageBuilderProvider
    {
        IPackageBuilder Provide();
    }
}
