using System;

namespace TelriRa.AutomationPortal.Api.Serialization
{
    /// <summary>
    ///     Provides types that should be treated as additional types in the serialization
    ///     to make it possible to deserialize all portal objects in a project.
    /// </summary>
    public interface IExtraTypesProvider
    {
        /// <summary>
        ///     An array of extra types that should be treated as valid in the deserialization process.
        /// </summary>
        Type[] ExtraTypes { get; }
    }
}
