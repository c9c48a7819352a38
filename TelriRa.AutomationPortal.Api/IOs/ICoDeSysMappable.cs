using System;

namespace TelriRa.AutomationPortal.Api.IOs
{
    /// <summary>
    /// A portal object that CODESYS maps to an object of its own project.
    /// </summary>
    public interface ICoDeSysMappable
    {
        /// <summary>
        /// The Guid of the mapped CODESYS object; settable so it can be assigned after creation.
        /// </summary>
        Guid GeneratedCoDeSysGuid { get; set; }
    }
}
