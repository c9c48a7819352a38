/*
 * Holds shared text constants, here the file extension used for serialized package info files.
 */
namespace TelriRa.PackageBuilder.Common
{
    public static class PackageBuilderTexts
    {
        public static readonly string PackageInfoFileExtension = ".packageinfo";
    }
}
