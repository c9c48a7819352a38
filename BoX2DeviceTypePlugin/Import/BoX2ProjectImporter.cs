/*
 * Exports an importer for BoX2 devices that passes every operation to an injected Ix device-type
 * importer. The only value of its own is the supported device type. ImportAsync asks the Ix
 * importer's CanImport first. When the path is rejected, the returned task completes without
 * importing and without an error, so callers cannot tell a skipped import from a finished one.
 */
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Import;
using TelriRa.BoX2DeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Api.Import;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.IO;

namespace TelriRa.BoX2DeviceTypePlugin.Import
{
    /// <summary>
    /// Concrete implementation of the BoX2ProjectImporter
    /// </summary>
    [Export(typeof(IExternalProjectImporter))]
    public class BoX2ProjectImporter : IExternalProjectImporter
    {
        private readonly IIxExternalProjectImporter ixExternalProjectImporter;

        [ImportingConstructor]
        public BoX2ProjectImporter(IIxExternalProjectImporter ixExternalProjectImporter)
        {
            this.ixExternalProjectImporter = ixExternalProjectImporter;
        }
        /// <inheritdoc />
        public Type SupportedType
        {
            // This type lets the import framework match this importer to BoX2 devices, while
            // parsing stays with the Ix importer.
            get { return typeof(BoX2Device); }
        }

        /// <inheritdoc />
        public string OpenFileDialogFilter
        {
            get { return ixExternalProjectImporter.OpenFileDialogFilter; }
        }

        /// <inheritdoc />
        public async Task ImportAsync(IPortalObject portalObject, string projectPath)
        {
            // The same check backs the public CanImport, so a rejected path is skipped here rather
            // than passed on.
            if (ixExternalProjectImporter.CanImport(projectPath))
            {
                await ixExternalProjectImporter.ImportAsync(portalObject, projectPath);
            }
        }

        /// <inheritdoc />
        public bool CanImport(string projectPath)
        {
            return ixExternalProjectImporter.CanImport(projectPath);
        }
        /// <summary>
        /// The result comes straight from the Ix importer.
        /// </summary>
        public bool AllProjectsGenerated(IPortalObject portalObject)
        {
            return ixExternalProjectImporter.AllProjectsGenerated(portalObject);
        }
    }
}
