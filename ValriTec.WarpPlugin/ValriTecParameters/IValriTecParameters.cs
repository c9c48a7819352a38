using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TelriRa.ValriTec.WarpPlugin.Workspace;

namespace TelriRa.ValriTec.WarpPlugin.ValriTecParameters
{
    /// <summary>
    /// One set of cloud parameters; <see cref="Type"/> names the set (a cloud device's ValriTecParametersType).
    /// </summary>
    public interface IValriTecParameters
    {
        /// <summary>
        /// Type is the key used for lookups and for overriding one provider's set with another's.
        /// </summary>
        string Type { get; }

        Uri BaseUri { get; }

        Uri ApiUri { get; }
    }
}

namespace TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services
{
    /// <summary>
    /// GetBaseUri and GetApiUri yield null when the object has no cloud device or no loaded set has
    /// the device's type.
    /// </summary>
    public interface IValriTecParametersService
    {
        Uri GetBaseUri(ICloudPortalObject cloudPortalObject);

        Uri GetApiUri(ICloudPortalObject cloudPortalObject);

        /// <summary>
        /// Returns default when no loaded set has that type and also implements T.
        /// </summary>
        T GetParameters<T>(string valriTecParametersType);
    }

    /// <summary>
    /// Reads the resources embedded in the plug-in's assembly.
    /// </summary>
    public interface IAssemblyManifestResourceService
    {
        /// <summary>The text of the resource, or null when there is none of that name.</summary>
        Task<string> GetResourceAsync(string resourceName);

        /// <summary>The names of the resources that the reader named by <paramref name="suffix"/> reads.</summary>
        IEnumerable<string> GetResourceNames(string suffix);
    }
}

namespace TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Providers
{
    public interface IValriTecParametersProvider
    {
        /// <summary>True for the parameters shipped inside the plug-in; the others override them by type.</summary>
        bool Persistent { get; }

        /// <summary>
        /// Each call yields at most one set per Type.
        /// </summary>
        Task<IEnumerable<IValriTecParameters>> GetParametersAsync();
    }
}
