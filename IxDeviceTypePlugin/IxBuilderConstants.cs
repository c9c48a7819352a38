/*
 * Names the XML elements and attributes, target platforms and drivers that the IX builder matches
 * by exact string.
 */
namespace TelriRa.IxDeviceTypePlugin
{
    ///<summary>
    /// Contains constants used in the builder when reading and writing to IX files
    ///</summary>
    public static class IxBuilderConstants
    {
        /// <summary>
        /// Each member is a public const, so other assemblies compile the literal into their own
        /// code and must be rebuilt to see a changed value.
        /// </summary>
        public const string ComPortModesElementName = "ComPortModes";
        public const string CurrentTargetPlatformAttributeName = "CurrentTargetPlatform";
        public const string DefaultDriverName = "Controller1";
        public const string InstanceDescriptorElementName = "InstanceDescriptor";
        public const string KeyElementName = "Key";
        public const string KeyValuePairElementName = "KeyValuePair";
        public const string NameElementName = "Name";
        public const string ObjectElementName = "Object";
        public const string ValueElementName = "Value";
        /// <summary>
        /// These two platform names are compared as whole strings, so "Windows" does not also match
        /// "WindowsCE".
        /// </summary>
        public const string WindowsPlatformName = "Windows";
        public const string WindowsCEPlatformName = "WindowsCE";

        public const string DemoDriverName = "Demo_Pre2";
        public const string SoftControlDriverName = "CoDeSys_SoftControl_Direct_Access_Pre2";
    }
}
