/*
 * Exposes an array of extra Type objects through one read-only property.
 */
using System;

namespace TelriRa.PackageBuilder.Serialization
{
    public interface IExtraTypesProvider
    {
        Type[] ExtraTypes { get; }
    }
}
