/*
 * Handles external project import for SoftMotionDevice objects by delegating to an injected Ix
 * importer and an injected CoDeSys importer. ImportAsync tries Ix first and falls back to CoDeSys
 * only when Ix rejects the path. CanImport accepts a path if either importer accepts it.
 * AllProjectsGenerated needs both importers to report true.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using TelriRa.AutomationPortal.Api.Data;
using TelriRa.AutomationPortal.Api.Import;
using TelriRa.CoDeSysDeviceTypePlugin.Api;
using TelriRa.IxDeviceTypePlugin.Api.Import;
using TelriRa.SoftControlDeviceTypePlugin.Api;

namespace TelriRa.SoftControlDeviceTypePlugin.Import
{
    /// <summary>
    /// MEF exports this class as IExternalProjectImporter, and the container supplies both
    /// constructor arguments.
    /// </summary>
    [Export(typeof(IExternalProjectImporter))]
    public class SoftMotionProjectImporter : IExternalProjectImporter
    {
        private readonly IIxExternalProjectImporter ixExternalProjectImporter;
        private readonly ICoDeSysProjectImporter coDeSysProjectImporter;

        [ImportingConstructor]
        public SoftMotionProjectImporter(IIxExternalProjectImporter ixExternalProjectImporter, ICoDeSysProjectImporter coDeSysProjectImporter)
        {
            this.ixExternalProjectImporter = ixExternalProjectImporter;
            this.coDeSysProjectImporter = coDeSysProjectImporter;
        }

        public Type SupportedType => typeof(SoftMotionDevice);

        /// <summary>
        /// The CoDeSys filter comes first and the Ix filter second, so "A|*.a" and "B|*.b" become
        /// "A|*.a|B|*.b".
        /// </summary>
        public string OpenFileDialogFilter => string.Join(@"|",
            this.coDeSysProjectImporter.OpenFileDialogFilter,
            this.ixExternalProjectImporter.OpenFileDialogFilter);

        public async Task ImportAsync(IPortalObject portalObject, string projectPath)
        {
            // Ix takes precedence when both importers accept a path, and the early return keeps
            // CoDeSys from importing it too.
            if (this.ixExternalProjectImporter.CanImport(projectPath))
            {
                await this.ixExternalProjectImporter.ImportAsync(portalObject, projectPath);
                return;
            }

            // A path that neither importer accepts is ignored, and the task finishes with nothing
            // imported.
            if (this.coDeSysProjectImporter.CanImport(projectPath))
            {
                await this.coDeSysProjectImporter.ImportAsync(portalObject, projectPath);
            }
        }

        public bool CanImport(string projectPath)
        {
            return this.ixExternalProjectImporter.CanImport(projectPath)
                   || this.coDeSysProjectImporter.CanImport(projectPath);
        }

        /// <summary>
        /// The CoDeSys importer is consulted only after the Ix importer returns true.
        /// </summary>
        public bool AllProjectsGenerated(IPortalObject portalObject)
        {
            return this.ixExternalProjectImporter.AllProjectsGenerated(portalObject)
                   && this.coDeSysProjectImporter.AllProjectsGenerated(portalObject);
        }
    }
}
