/*
 * Serves text from resources embedded in the assembly that holds this class, exported through MEF
 * as IAssemblyManifestResourceService. GetResourceAsync reads one resource fully as text, or
 * returns null when the name is not found. GetResourceNames returns one fixed name for a single
 * suffix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;

namespace TelriRa.ValriTec.WarpPlugin.ValriTecParameters.Services
{
    [Export(typeof(IAssemblyManifestResourceService))]
    public sealed class AssemblyManifestResourceService : IAssemblyManifestResourceService
    {
        async Task<string> IAssemblyManifestResourceService.GetResourceAsync(string resourceName)
        {
            // GetManifestResourceStream gives null for an unknown name; the null check returns
            // null instead of throwing.
            using (var resource = GetType().Assembly.GetManifestResourceStream(resourceName))
            {
                if (resource == null)
                {
                    return null;
                }

                // The nested usings dispose both the reader and the stream after the read.
                using (var streamReader = new StreamReader(resource))
                {
                    return await streamReader.ReadToEndAsync();
                }
            }
        }

        IEnumerable<string> IAssemblyManifestResourceService.GetResourceNames(string suffix)
        {
            // Only the exact name of ValriTecProductionParametersProvider is accepted; any other
            // suffix, including null, throws NotSupportedException.
            if (suffix == nameof(Providers.ValriTecProductionParametersProvider))
            {
                return new List<string> { "ValriTec.WarpPlugin.ValriTecParameters.Providers.valritecparameters.json" };
            }

            throw new NotSupportedException("No resources are read by " + suffix + ".");
        }
    }
}
