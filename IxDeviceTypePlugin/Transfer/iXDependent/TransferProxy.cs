/*
 * Maps a protocol version string onto feature flags of a TerminalInfo. The string is parsed and
 * stored as ProtocolVersion. Reflection then visits each instance property, public or not. Any
 * property carrying RequiredProtocolVersionAttribute is set to whether the parsed version is at
 * least the attribute's minimum.
 */
using System;
using System.Linq;
using TelriRa.IxDeviceTypePlugin.Transfer.Transfer.TargetDescription;

namespace TelriRa.IxDeviceTypePlugin.Transfer.iXDependent
{
    internal static class ProtocolSupport
    {
        public static void SetFromProtocolVersion(TerminalInfo ti, string protocolVersion)
        {
            System.Version parsedProtocolVersion;

            // An unparsable string returns early, leaving ProtocolVersion and every flag as they
            // were.
            if (!System.Version.TryParse(protocolVersion, out parsedProtocolVersion))
            {
                return;
            }

            ti.ProtocolVersion = parsedProtocolVersion;

            foreach (var propertyInfo in ti.GetType().GetProperties(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                var requiredProtocolAttribute = (from attr in propertyInfo.GetCustomAttributes(typeof(RequiredProtocolVersionAttribute), true)
                    select attr).Cast<RequiredProtocolVersionAttribute>().FirstOrDefault();
                if (requiredProtocolAttribute == null)
                {
                    continue;
                }

                // Marked properties must accept a bool. For example, 2.1 against a required 2.0
                // gives true, but 2.0 is below 2.0.0 because unset components compare lower.
                propertyInfo.SetValue(ti, parsedProtocolVersion >= requiredProtocolAttribute.RequiredVersion, null);
            }
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    internal class RequiredProtocolVersionAttribute : Attribute
    {
        private readonly System.Version _requiredVersion;
        private readonly string _name;

        public RequiredProtocolVersionAttribute(string comparable, string name)
        {
            // A malformed version string here throws when the attribute is read through
            // reflection.
            _requiredVersion = new System.Version(comparable);
            _name = name;
        }

        public System.Version RequiredVersion
        {
            get { return _requiredVersion; }
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
