/*
 * Holds category names for grouping messages as string constants; each constant's value is the
 * display text itself.
 */
namespace TelriRa.Common.Messages
{
    public static class MessageCategoryNames
    {
        public const string General = "General";

        public const string CoDeSys = "CODESYS";

        public const string BcsTools = "BCS Tools";

        public const string Ix = "iX";

        public const string Design = "Design";

        public const string Build = "Build";

        public const string DeviceFiles = "Device Files";
    }
}
