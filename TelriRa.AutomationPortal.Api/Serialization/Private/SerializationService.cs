using System.ComponentModel.Composition;
using TelriRa.CommonSystemServices.IO;

namespace TelriRa.AutomationPortal.Api.Serialization.Private
{
    /// <summary>
    /// XML serialization of the project model: the package builder's serialization service
    /// (the same contract under the package builder's name), exported under the Api's contract.
    /// </summary>
    [Export(typeof(ISerializationService))]
    internal class SerializationService : PackageBuilder.Serialization.SerializationService, ISerializationService
    {
        [ImportingConstructor]
        public SerializationService(IDirectoryService directoryService, IFileService fileService)
            : base(directoryService, fileService)
        {
        }
    }
}
