using System;

namespace TelriRa.IxDeviceTypePlugin.Api
{
    /// <summary>
    /// Attribute that flags that a Device Builder supports tools for NEO Devices.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public class FlagSupportsNeoDeviceExternalToolsAttribute : Attribute
    { }
}
